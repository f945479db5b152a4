/*
 * Runs the character-select screen. It shows one model object and one colour marker at a time, and
 * paints the chosen colour texture onto the visible model. The model index wraps in both
 * directions. OnSave stores both indices under the same PlayerPrefs keys that MyNetworkManager
 * reads when it connects, then returns to the start scene. OnBack returns without saving.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Selection : MonoBehaviour
{
    public GameObject[] players;
    public GameObject[] selectiionColors;

    public Texture[] texturesTiger;
    public Texture[] texturesArcher;

    private int maxPlayerCount;
    private int currentSelectedPlayer;
    private int currentSelectedColor;


    private static string KEY_CURRENT_USER = "current_user";
    private static string KEY_CURRENT_COLOR = "current_color";
    // Start is called before the first frame update
    void Start()
    {
        // The wrap-around bounds come from the number of model objects assigned.
        maxPlayerCount = players.Length;
        // load data
        currentSelectedPlayer = PlayerPrefs.GetInt(KEY_CURRENT_USER, 0);
        currentSelectedColor = PlayerPrefs.GetInt(KEY_CURRENT_COLOR, 0);

        SetActivePlayer(currentSelectedPlayer);
        SetActiveColor(currentSelectedColor);
        // Removes the "Username" object that MyNetworkManager reads its name from.
        Destroy(GameObject.Find("Username"));
    }

    public void onNext() {
        // Wraps around: with 2 models, next from index 1 goes to 0, and previous from 0 goes to 1.
        if (currentSelectedPlayer + 1 >= maxPlayerCount) {
            currentSelectedPlayer = 0;
        }else {
            currentSelectedPlayer++; 
        }
        SetActivePlayer(currentSelectedPlayer);
        // The colour is reapplied because the texture is set only on the model currently shown.
        SetActiveColor(currentSelectedColor);
    }

    public void onPrevious() {
        if (currentSelectedPlayer - 1 < 0) {
            currentSelectedPlayer = maxPlayerCount - 1;
        } else {
            currentSelectedPlayer--;
        }
        SetActivePlayer(currentSelectedPlayer);
        SetActiveColor(currentSelectedColor);
    }

    /// <summary>
    /// The colour handlers map blue to 0, green to 1, purple to 2 and red to 3. isSelected is
    /// ignored, so both on and off events select the colour.
    /// </summary>
    public void onGreenColorSelected(bool isSelected) {
        SetActiveColor(1);
    }

    public void onRedColorSelected(bool isSelected) {
        SetActiveColor(3);
    }

    public void onPurpleColorSelected(bool isSelected) {
        SetActiveColor(2);
    }

    public void onBlueColorSelected(bool isSelected) {
        SetActiveColor(0);
    }

    //Private
    void SetActivePlayer(int index) {
        for (int i = 0; i < maxPlayerCount; i++) {
            players[i].SetActive(i == index);
        }
    }

    void SetActiveColor(int index) {
        // Stored here so that OnSave writes the last colour applied.
        currentSelectedColor = index;
        for (int i = 0; i < selectiionColors.Length; i++) {
            selectiionColors[i].SetActive(i == index);
        }

        // Mirrors SetPlayerTexture in MyNetworkManager: model 0 uses child 0 with texturesArcher,
        // and model 1 uses child 6 with texturesTiger.
        switch (currentSelectedPlayer)
        {
            case 0:
                players[currentSelectedPlayer].transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_MainTex", texturesArcher[index]);
                break;
            case 1:
                players[currentSelectedPlayer].transform.GetChild(6).GetComponent<Renderer>().material.SetTexture("_MainTex", texturesTiger[index]);
                break;
        }
    }


    public void OnSave() {
        //save data
        PlayerPrefs.SetInt(KEY_CURRENT_COLOR, currentSelectedColor);
        // Choices are persisted only here; leaving through OnBack discards them.
        PlayerPrefs.SetInt(KEY_CURRENT_USER, currentSelectedPlayer);

        //Go Back
        SceneManager.LoadScene("start");
    }

    public void OnBack() {
        SceneManager.LoadScene("start");
    }
}
