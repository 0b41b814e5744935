/*
 * Watches the items inside a zoom view and, once all are taken, disables the trigger that opens
 * the zoom, optionally closing the zoom after a delay.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ZoomView))]
public class HOZoom : MonoBehaviour
{
    public Boolean CloseZoomOnAllTaken;
    public ScreenObject ZoomTrigger;
    public HOItem[] ZoomItems;

    void Awake()
    {
        // Includes inactive children; with no items at all, AllTaken is true and the trigger is
        // disabled at the first check.
        ZoomItems = GetComponentsInChildren<HOItem>(true);
    }

    private Boolean AllTaken
    {
        get
        {
            foreach (HOItem item in ZoomItems)
            {
                if (!item.Taken)
                {
                    return false;
                }
            }
            return true;
        }
    }

    private void CheckItems()
    {
        if (ZoomTrigger == null)
        {
            return;
        }
        if (!ZoomTrigger.IsEnabled)
        {
            return;
        }
        if (!AllTaken)
        {
            return;
        }
        if (CloseZoomOnAllTaken)
        {
            GameMaster.DelayedCloseZoom();
        }
        // Disabling the trigger also stops later CheckItems calls at the IsEnabled test, so the
        // delayed close is requested only once.
        ZoomTrigger.IsEnabled = false;
    }

    void Update()
    {
        CheckItems();
    }
}
