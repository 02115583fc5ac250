/*
 * Holds one integer ID, default 0, on a GameObject.
 */
using UnityEngine;

public class IDBox : MonoBehaviour {
    public int ID = 0;
}
