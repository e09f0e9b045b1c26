/*
 * Empty component; its explicit constructor adds no behaviour.
 */
using UnityEngine;

public class UIOtherModelEditor : MonoBehaviour
{
    public UIOtherModelEditor()
    {
    }
}
