using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays frames once on the Image beside it. The frames advance in Update, so a disabled
/// component stays on its first frame.
/// </summary>
public class UINodeAnimScript : MonoBehaviour {

    [SerializeField] Sprite[] sprites;
    [SerializeField] float frameTime = 0.08f;

    Image image;
    Sprite[] frames;
    int frame;
    float frameTimer;
    bool isPlaying;

    void Awake() {
        image = GetComponent<Image>();
    }

    public void PlayAnim() {
        PlayAnimWithSprites(sprites);
    }

    public void PlayAnimWithSprites(Sprite[] anim) {
        frames = anim;
        frame = 0;
        frameTimer = 0;
        isPlaying = frames.Length > 1;
        image.sprite = frames[0];
    }

    public void ResetSpr() {
        isPlaying = false;
        image.sprite = sprites[0];
    }

    void Update() {
        if (!isPlaying || (frameTimer += Time.deltaTime) < frameTime) {
            return;
        }
        frameTimer = 0;
        frame++;
        isPlaying = frame < frames.Length - 1;
        image.sprite = frames[frame];
    }
}
