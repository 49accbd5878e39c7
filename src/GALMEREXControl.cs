/*
 * Abstract base for each collapsible section of the control panel. Subclasses place their icon,
 * lay out their widgets, show or hide them and reload values. The base holds the section's mode,
 * its starting y and its parent panel, and turns icon clicks into a change of the parent's current
 * panel.
 */
using System;

namespace GALMEREX.NET
{    
    internal abstract class GALMEREXControl
    {        
        public abstract void PositionIcon(ref int IconPosition);
        public abstract void PositionControls();
        public abstract void EnablePanel(bool On);
        public abstract void UpdateControls();

        //*******************************************************************
        #region Class Members
        
        private int _ControlPosition;
        private ControlMode _Mode;
        public GALMEREXControlPanel ParentPanel;

        /// <summary>
        /// Y offset where a subclass's PositionControls starts laying out its widgets; it is set
        /// from outside.
        /// </summary>
        public int ControlPosition
        {
            get { return _ControlPosition; }
            set { _ControlPosition = value; }
        }

        public ControlMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public enum ControlMode
        {
            MINIMISED = 0,
            XY = 1,
            PHASE = 2,
            BRIGHTNESS = 3,
            RGB = 4,
            EDID =5,
        }
        #endregion
        //*****************************************************************
        #region General Messiness
        //*****************************************************************
        public void ClickControl(object Sender, EventArgs EArgs)
        {
            // Clicking the icon of the section already open minimises it. Any other click makes
            // this section the current one, and then the parent redisplays.
            if (ParentPanel.CurrentPanel == _Mode)
            {
                ParentPanel.CurrentPanel = ControlMode.MINIMISED;
            }
            else
            {
                ParentPanel.CurrentPanel = _Mode;
            }
            ParentPanel.DisplayControlPanel();
        }
        //*****************************************************************
        public void Enable(ControlMode M)
        {
            // Every section receives the same mode, and only the one whose mode matches shows its
            // widgets; all the others hide.
            if (_Mode == M)
            {
                EnablePanel(true);
            }
            else
            {
                EnablePanel(false);
            }
        }
        #endregion
        //*****************************************************************
    }
}
