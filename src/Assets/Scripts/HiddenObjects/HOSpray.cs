/*
 * An HOToolCursor with no added behavior.
 */
using UnityEngine;

public class HOSpray : HOToolCursor
{
}
