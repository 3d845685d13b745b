/*
 * Seeds PlayerPrefs with a fixed profile, banner image and user id 31, then opens the Profile
 * scene, so that scene starts with these stored values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadInfo : MonoBehaviour
{ 
    void Start()
    {

        PlayerPrefs.SetString("User_Name", "Mirela");
        PlayerPrefs.SetString("User_Age", "38");
        PlayerPrefs.SetString("User_Profile_Picture", "https://portal.example/web/resources/31/images/profile/profile31.png");
        PlayerPrefs.SetString("User_Background_Picture", "https://portal.example/web/resources/31/images/background/background31.png");

        PlayerPrefs.SetString("User_Biography", "Biografia mirela");

        PlayerPrefs.SetString("Banner_Img", "https://portal.example/web/resources/events/image1.png");

        // Stored as an int, matching the GetInt reads of User_ID elsewhere.
        PlayerPrefs.SetInt("User_ID", 31);
        
        SceneManager.LoadScene("Profile");
    }

   

}
