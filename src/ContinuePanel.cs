/*
 * Declares a panel named continue_panel on the Normal UI manager.
 */
using UnityEngine;
using Dalmevia;

public class ContinuePanel : VPanel
{
    public ContinuePanel() : base("continue_panel", (int)VUIModuleManagerID.Normal)
    {
    }
}
