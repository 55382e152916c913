/*
 * When the needle enters this dot's trigger, the dot joins the shared line, takes its fix order,
 * redraws the line and checks for a win.
 */
using UnityEngine;

public class DotObject : MonoBehaviour
{
    public int currentIndex = 0;
    public int correctIndex;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.name == LineController.instance.needleCollideObject.name)
        {
            LineController.instance.onDotFix.InvokeEvents();
            // Inserted before the last point, so that point stays at the line's end.
            Lines.instance.points.Insert(Lines.instance.points.Count - 1, transform);
            GetComponent<Collider2D>().enabled = false;
            LineController.instance.fixedDots += 1;
            currentIndex = LineController.instance.fixedDots;
            LineController.instance.SetUpLine(Lines.instance.points);
            LineController.instance.WinCheck();
        }


    }
}
