/*
 * Steps through a set of effect prefabs with Z (previous), X (next) and C (repeat), instantiating
 * the selected one each time and labelling it with its 1-based number and name. The index i
 * selects matching entries in EffectNames and Effect. The counter a scans Effect2Names to decide
 * whether the prefab spawns at height 0.01 or at height 5.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Effectを切り替えて生成
/// </summary>
public class csShowAllEffect : MonoBehaviour
{
    // 生成するEffectの名前
    public string[] EffectNames;
    // 停滞しないEffectの名前
    public string[] Effect2Names; 
    // 生成するEffect
    public Transform[] Effect;
    
    // 描写テキスト
    public Text Text1;

    // 配列指定用変数
    private int i;

    /// <summary>
    /// Search cursor over Effect2Names; after the loop it equals Effect2Names.Length only when no
    /// name matched.
    /// </summary>
    private int a;
    void Start()
    {
        // ゲーム開始時に配列0番目のエフェクトを生成する
        Transform particle = Instantiate(Effect[i], new Vector3(0, 5, 0), Quaternion.identity);
    }
    void Update()
    {
        // 描写テキストの記入
        Text1.text = (i+1) + ":" + EffectNames[i];

        /// <summary>
        /// 1つ前のeffectを生成する
        /// 100個超えたら99から始める
        /// </summary>
        if (Input.GetKeyDown(KeyCode.Z))
        {

            //100以上のエフェクトがもしあったらここは増やす
            if (i <= 0)
            {
                // Wrapping to 99 reads index 99, so Effect and EffectNames need 100 entries for
                // this step.
                i = 99;
            }
            else
            {
                i--;
            }

            a = 0;
            while (a < Effect2Names.Length)
            {
                if (EffectNames[i] == Effect2Names[a])
                {
                    Transform particle = Instantiate(Effect[i], new Vector3(0, 0.01f, 0), Quaternion.identity);
                    break;
                }
                a++;
            }
            // The post-increment compares before adding, so the fallback spawns only when the
            // search ran to the end; e.g. with 3 names and no match, a is 3 and the effect spawns
            // at height 5.
            if (a++ == Effect2Names.Length)
            {
                Transform particle = Instantiate(Effect[i], new Vector3(0, 5, 0), Quaternion.identity);
            }
        }


        /// <summary>
        /// 1つ次のeffectを生成する
        /// 100個超えたら0から始める
        /// </summary>
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (i < 99)
            {
                i++;

            }
            else
            {
                i = 0;
            }

            a = 0;
            while (a < Effect2Names.Length)
            {
                if (EffectNames[i] == Effect2Names[a])
                {
                    Transform particle = Instantiate(Effect[i], new Vector3(0, 0.01f, 0), Quaternion.identity);
                    break;
                }
                a++;
            }
            if (a++ == Effect2Names.Length)
            {
                Transform particle = Instantiate(Effect[i], new Vector3(0, 5, 0), Quaternion.identity);
            }
        }
        // Spawns the current effect again using the same placement rule.
        if (Input.GetKeyDown(KeyCode.C))
        {
            a = 0;
            while (a < Effect2Names.Length)
            {
                if (EffectNames[i] == Effect2Names[a])
                {
                    Transform particle = Instantiate(Effect[i], new Vector3(0, 0.01f, 0), Quaternion.identity);
                    break;
                }
                a++;
            }
            if (a++ == Effect2Names.Length)
            {
                Transform particle = Instantiate(Effect[i], new Vector3(0, 5, 0), Quaternion.identity);
            }
        }


    }
}
