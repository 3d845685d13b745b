/*
 * Clears every stored key, then returns to the VideoIntro scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoutScript : MonoBehaviour
{
    public void Logout() {

        PlayerPrefs.DeleteAll();

        SceneManager.LoadScene("VideoIntro");
    }
}
