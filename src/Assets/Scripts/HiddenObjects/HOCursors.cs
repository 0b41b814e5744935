/*
 * Declares two empty subclasses of HOToolCursor that add nothing to it.
 */
using UnityEngine;

public class HOBrush : HOToolCursor
{

}
public class HOFlashlight : HOToolCursor
{
}
