using UnityEngine;

/// <summary>
/// The tank scroll: one item width per tank.
/// </summary>
public class HorizontalScroll : MonoBehaviour {

    [SerializeField] RectTransform content;
    [SerializeField] float itemWidth = 600f;

    public void ScrollToIndex(int index) {
        content.anchoredPosition = new Vector2(-index * itemWidth, content.anchoredPosition.y);
    }
}
