using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the level list: its picture and the cups won on it.
/// </summary>
public class UILevel : MonoBehaviour {

    [SerializeField] Image image;
    [SerializeField] GameObject[] cupIcons;

    public void CloseLevel(Sprite closed) {
        image.sprite = closed;
        ShowCups(0);
    }

    // sprites[0] is the closed picture, so a saved state of "0" shows sprites[1] and "1" sprites[2].
    public void OpenLevel(Sprite[] sprites, int state, string cups) {
        image.sprite = sprites[state + 1];
        ShowCups(int.Parse(cups));
    }

    void ShowCups(int count) {
        for (int i = 0; i < cupIcons.Length; i++) {
            cupIcons[i].SetActive(i < count);
        }
    }
}
