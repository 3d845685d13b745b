/*
 * Removes its own GameObject on the first frame in which X, Z or C goes down.
 */
using UnityEngine;


/// <summary>
/// Effectの削除
/// </summary>
public class csDestroyEffect : MonoBehaviour
{
    void Update()
    {

        /// <summary>
        /// Effect削除
        /// </summary>
        if (Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.Z)||Input.GetKeyDown(KeyCode.C))
        {

            Destroy(this.gameObject);
        }

    }
}
