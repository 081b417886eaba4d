/*
 * Adds no members; all behaviour comes from DynamicLevelObject.
 */
using UnityEngine;

public class CyberBrunoObject : DynamicLevelObject {

}
