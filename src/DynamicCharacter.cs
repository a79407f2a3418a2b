using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character in the talk scene that shows the speaker's name.
/// </summary>
public class DynamicCharacter : MonoBehaviour
{
    public Text NameText;

    public void UpdateName(string name)
    {
        NameText.text = name;
    }
}
