/*
 * Holds the sandwich layer index; the default -1 fails DropArea's range check.
 */
using UnityEngine;

public class Ingredient : MonoBehaviour
{
    public int Layer = -1;
}
