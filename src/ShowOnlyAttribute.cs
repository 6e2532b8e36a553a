/*
 * Empty marker attribute that Unity property drawers can target.
 */
using UnityEngine;

public class ShowOnlyAttribute : PropertyAttribute
{
}
