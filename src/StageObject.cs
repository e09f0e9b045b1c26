/*
 * An empty component with no members, usable only as a marker on GameObjects.
 */
using UnityEngine;

public class StageObject : MonoBehaviour
{
}
