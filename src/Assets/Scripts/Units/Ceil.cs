/*
 * Empty marker component; portraits find it with GetComponentInChildren to scale the object that
 * carries it.
 */
using UnityEngine;

public class Ceil : MonoBehaviour
{
}
