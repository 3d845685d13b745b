/*
 * Sends typed credentials to the login endpoint and, on an accepted reply, stores the returned
 * number as User_ID and opens LoadInfoPlayer. Skip does the same with a fixed id. LoginUsr is a
 * second path that confirms an id already known.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Networking;


public class Login : MonoBehaviour
{
	private int failedLogins = 0, usrId;
	private string LoginUrl = "https://portal.example/admin/login";
    private string LogUsr = "https://portal.example/admin/confirm";

    public InputField usr,psswd;

	private string inputUsername;
	private string inputPassword;

	public Text Messages;

    public GameObject error;

    IEnumerator LoginUsr(string usr_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", usr_id);

        WWW www = new WWW(LogUsr, form);

        yield return www;

        Debug.Log(www.text);
               
        // An exact "Fallo Login" body or any transport error shows the message; otherwise the body
        // is taken as the user id.
        if (www.text == "Fallo Login" || !string.IsNullOrEmpty(www.error))
        {
            Messages.text = "Incorrect username or password!";
        }
        else
        {
            int id_user;

            // TryParse leaves 0 when the body is not a number, so "42" stores 42 but "ok" stores
            // 0.
            int.TryParse(www.text, out id_user);
            PlayerPrefs.SetInt("User_ID", id_user);

            Messages.text = "";

            SceneManager.LoadScene("LoadInfoPlayer");
        }
    }

    IEnumerator LoginDB(string username,string password)
    { 

        WWWForm form = new WWWForm();
        form.AddField("usernamePost", username);
        form.AddField("passwordPost",password);

        Debug.Log("UserName : " + username);
        Debug.Log("Form: +"+form);

        UnityWebRequest www = UnityWebRequest.Post(LoginUrl, form);

        yield return www.SendWebRequest();

        Debug.Log(www.downloadHandler.text);

        // A body of "Incorrect", any body longer than 100 characters, or a network error shows the
        // error object; only shorter bodies reach the numeric parse.
        if (www.downloadHandler.text == "Incorrect" || www.downloadHandler.text.Length > 100 || www.isNetworkError)
        {
            error.SetActive(true);
        }
        else
        {
            int id_user;

            // As in LoginUsr, a non-numeric body stores 0.
            int.TryParse(www.downloadHandler.text, out id_user);
            PlayerPrefs.SetInt("User_ID", id_user);
                   
            Debug.Log("UserId: " + PlayerPrefs.GetInt("User_ID"));

            Messages.text = "";
            PrincipalScene();
        }

    }

    public void LogIn()
    {
        inputUsername = usr.text;
       
        inputPassword = psswd.text;
        
        // Both fields must be non-empty before any request is sent.
        if (inputUsername != "" && inputPassword != "")
        {
            StartCoroutine(LoginDB(inputUsername, inputPassword));
        }
        else
        {
            Messages.text = " Incorrect username or password!";
        }
    }

    public void PrincipalScene()
    {       
      SceneManager.LoadScene("LoadInfoPlayer");
    }

 
    public void Skip()
    {

        // Uses a fixed id of 12 without contacting the server.
        PlayerPrefs.SetInt("User_ID", 12);

        SceneManager.LoadScene("LoadInfoPlayer");
    }
}
