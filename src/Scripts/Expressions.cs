/*
 * Shows an expression by fading the chosen child Images of content to full colour, or to hideColor
 * when hidden, while every other child fades to transparent white. SetSpritesFromStringList picks
 * the children whose GameObject names match the given IDs. It then runs the fade coroutine on
 * UIManager.instance, stopping any earlier fade first. An empty ID list instead clears every child
 * at once with no fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Expressions : MonoBehaviour
{
    /// <summary>
    /// Fade target for unused children: alpha 0 hides them while their GameObjects stay active.
    /// </summary>
    private Color32 clearWhite = new Color32(255, 255, 255, 0);
    private Color32 hideColor = new Color32(110, 110, 110, 255);
    float time = .1f;
    public GameObject content;
    Coroutine fadeCoroutine;

    float lerpValue = 0;

    /// <summary>
    /// Snapshots each child's starting colour so the blend over time seconds is linear from it. For
    /// example, with time 0.1 and 0.02 s frames the factor steps through 0, 0.2, 0.4 and so on. The
    /// loops after the while then write the exact end colours, because lerpValue rarely lands on
    /// time.
    /// </summary>
    IEnumerator SetSpritesFade(List<Image> spritesList, bool hide = false)
    {
        lerpValue = 0;
        Color colorToFadeTo = (hide) ? (Color)hideColor : Color.white;

        List<Image> spritesToDeactivate = new List<Image>();
        List<Color> tempColors = new List<Color>();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            if (!spritesList.Contains(content.transform.GetChild(i).GetComponent<Image>()))
            {
                spritesToDeactivate.Add(content.transform.GetChild(i).GetComponent<Image>());
                tempColors.Add(content.transform.GetChild(i).GetComponent<Image>().color);
            }
        }


        List<Color> tempColorsActivate = new List<Color>();
        for (int i = 0; i < spritesList.Count; i++)
        {
            // A hidden sprite that is fully transparent gets hideColor's RGB with alpha 0, so its
            // fade only raises alpha and never passes through white.
            if(spritesList[i].color.a<=0 && hide)
            {
                spritesList[i].color = new Color32(hideColor.r, hideColor.g, hideColor.b, (byte)spritesList[i].color.a);

            }
            tempColorsActivate.Add(spritesList[i].color);

        }


        while (lerpValue <= time)
        {
            for (int i = 0; i < spritesToDeactivate.Count; i++)
            {
                spritesToDeactivate[i].color = Color.Lerp(tempColors[i], clearWhite, lerpValue / time);
            }

            for (int i = 0; i < spritesList.Count; i++)
            {
                spritesList[i].color = Color.Lerp(tempColorsActivate[i], colorToFadeTo, lerpValue / time);
            }

            lerpValue += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < spritesToDeactivate.Count; i++)
        {
            spritesToDeactivate[i].color = clearWhite;
        }

        for (int i = 0; i < spritesList.Count; i++)
        {
            spritesList[i].color = colorToFadeTo;
        }

        // The fade runs on UIManager, so it completes even while this object is inactive; this
        // line then activates it.
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// List order follows the child order, not the order of spriteIDs. A name repeated in spriteIDs
    /// adds the same Image twice.
    /// </summary>
    public void SetSpritesFromStringList(List<string> spriteIDs, bool hide = false)
    {
        if (spriteIDs.Count > 0)
        {
            List<Image> imagesToMove = new List<Image>();

            for (int i = 0; i < content.transform.childCount; i++)
            {
                // Every child is activated, so colour alone decides what shows; unselected
                // children are hidden by fading them, not by deactivating them.
                content.transform.GetChild(i).gameObject.SetActive(true);
                for (int j = 0; j < spriteIDs.Count; j++)
                {
                    if (content.transform.GetChild(i).name.Equals(spriteIDs[j]))
                    {
                        imagesToMove.Add(content.transform.GetChild(i).GetComponent<Image>());
                    }
                }
            }

            // Stopping the previous fade keeps two coroutines from writing the same Images and the
            // shared lerpValue.
            if(fadeCoroutine!=null)UIManager.instance.StopCoroutine(fadeCoroutine);
            fadeCoroutine = UIManager.instance.StartCoroutine(SetSpritesFade(imagesToMove, hide));
        }
        else
        {
            //emotionless
            if(fadeCoroutine!=null)UIManager.instance.StopCoroutine(fadeCoroutine);
            // With no IDs every child turns transparent immediately and stays active.
            for (int i = 0; i < content.transform.childCount; i++)
            {
                content.transform.GetChild(i).GetComponent<Image>().color = clearWhite;
                content.transform.GetChild(i).gameObject.SetActive(true);
            }
        }


    }
}
