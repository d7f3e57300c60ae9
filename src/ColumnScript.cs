/*
 * Picks this column's material from a status string and the game status. The explicit highlight
 * requests win first; otherwise a lights-out material is used when the game status contains
 * "lightsout" or "lightsdim", and the default material in all other cases.
 */
using UnityEngine;

public class ColumnScript : MonoBehaviour
{
    public Material matDefault;
    public Material matDefault_lightsout;
    
    void Start ()
    {
        
    }
    
    void Update ()
    {
        
    }
    
    /// <summary>
    /// With an empty or unknown status, the result depends only on the game status.
    /// </summary>
    public void setStatus (string desiredStatus="")
    {
        if (desiredStatus == "highlight")
        {
            renderer.material = Game.Instance.matHighlight;
            return;
        }
        else if (desiredStatus == "highlightRoot")
        {
            renderer.material = Game.Instance.matHighlightRoot;
            return;
        }
        else if (Game.Instance.status.Contains("lightsout") || Game.Instance.status.Contains("lightsdim"))
        {
            renderer.material = matDefault_lightsout;
            return;
        }
        else
        {
            renderer.material = matDefault;
        }
    }
}
