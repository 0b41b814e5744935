/*
 * Opens a named ZoomView or closes the current zoom, either at once or through GameMaster's
 * delayed close. Value is true only for OpenZoom and Delayed only for DelayedCloseZoom, so
 * CloseZoom leaves both false.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("OpenZoom", 1)]
    [CommandCompilerData("CloseZoom", 0)]
    [CommandCompilerData("DelayedCloseZoom", 0)]
    public class OpenZoom : GameCommand
    {
        public ZoomView Zoom;
        public bool Value;
        public bool Delayed;

        public OpenZoom()
		{
		}

		public override bool Execute()
        {
            if (Value)
            {
                // The current zoom is closed before the new one opens.
                GameMaster.CloseZoom();
                Zoom.Open();
            }
            else
            {
                if (Delayed)
                {
                    GameMaster.DelayedCloseZoom();
                }
                else
                {
                    GameMaster.CloseZoom();
                }
            }
			return true;
		}
		
		public override void Compile(Compiler cc, string[] words)
		{
			this.Value = (words[0] == "OpenZoom");
            this.Delayed = (words[0] == "DelayedCloseZoom");
            if (Value)
            {
                // The zoom is found by name at compile time; the close commands never set Zoom.
                Zoom = ZoomView.FindByName(words[1]);
                if (Zoom == null)
                {
                    Debug.LogError("Can't find zoom " + words[1]);
                }
            }
		}
	}
}
