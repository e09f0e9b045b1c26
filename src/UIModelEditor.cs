/*
 * Empty component whose explicit constructor does nothing beyond the default.
 */
using UnityEngine;

public class UIModelEditor : MonoBehaviour
{
    public UIModelEditor()
    {
    }
}
