using UnityEngine;

public class SpeechBubbleWidth : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        float aspectScreen = ((float)(Screen.width) / (float)(Screen.height));
        float widthSpeechBubble = 846.7742f * aspectScreen - 429.0322f;
        GetComponent<RectTransform>().sizeDelta = new Vector2(widthSpeechBubble, GetComponent<RectTransform>().sizeDelta.y);
    }
}
