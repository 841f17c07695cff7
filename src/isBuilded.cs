/*
 * Holds one public flag, canUse, which starts as true.
 */
using UnityEngine;

public class isBuilded : MonoBehaviour
{
    public bool canUse = true;
}
