using UnityEngine;

public class PlayerNameInput : MonoBehaviour
{
    /// <summary>
    /// Static, so the values outlive this component.
    /// </summary>
    public static string DisplayName;
    //Hex without '#'
    public static string DisplayColor;

    //Called by the menu's input fields
    public void SetPlayerName(string name)
    {
        DisplayName = name;
    }

    public void SetPlayerColor(string color)
    {
        DisplayColor = color;
    }
}
