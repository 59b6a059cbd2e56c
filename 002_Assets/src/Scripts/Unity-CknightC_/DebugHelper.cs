/*
 * Empty MonoBehaviour with no members, so it adds no behaviour to its object.
 */
using UnityEngine;
using AE;
using TMPro;

public class DebugHelper : MonoBehaviour
{
}
