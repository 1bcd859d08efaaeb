/*
 * Loads the scene named nooo when the 6 key on the number row is pressed three times in a row; any
 * other key press resets the count.
 */
using UnityEngine;

public class GoToHell : MonoBehaviour
{
    private int hells = 0;
    public SceneLoader loader;

    void Update()
    {
        if (Input.anyKeyDown)
        {
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                hells++;
                // Only the third press loads; a fourth makes the count 4 and loads nothing.
                if(hells == 3)
                {
                    loader.Load("nooo");
                }
            }
            else
            {
                hells = 0;
            }
        }
    }
}
