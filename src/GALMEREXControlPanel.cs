/*
 * Hosts five GALMEREXControl sub-panels inside the right-hand screen panel and drives them as a
 * group. InitialiseCustomComponents must run first: it builds the sub-panels in a fixed order and
 * sets the flag that RepositionLayout checks. RepositionLayout fits this panel to the RIGHT_PANEL
 * rectangle and lets each sub-panel place its icon along a shared running offset. It then gives
 * every sub-panel one common control position past the last icon, and DisplayControlPanel enables
 * them for CurrentPanel and repaints. UpdateExistingControl works separately, on a monitor's list
 * of controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GALMEREX.NET
{
	class GALMEREXControlPanel : GALMEREXPanel
	{
		/// <summary>
		/// RepositionLayout does nothing until this is true, because ControlPanels is empty before
		/// InitialiseCustomComponents runs.
		/// </summary>
		private Boolean CustomControlsAreDefined = false;
		private Font _TextFont;
		private Font _TitleFont;
		private GALMEREXControl.ControlMode ControlPanelMode;
		private XYControl XYPanel;
		private PhaseControl PhasePanel;
		private BrightnessControl BrightnessPanel;
		private RGBControl RGBPanel;
		private EDIDControl EDIDPanel;
		private List<GALMEREXControl> ControlPanels = new List<GALMEREXControl>();

        public GALMEREXControlPanel(GALMEREXForm BackgroundControl) : base(BackgroundControl)
        {
        }

		public	Font TextFont { get { return _TextFont; }  set { _TextFont = value; } }
		public	Font TitleFont { get { return _TitleFont; }  set { _TitleFont = value; } }

		public GALMEREXControl.ControlMode CurrentPanel { get { return ControlPanelMode; } set { ControlPanelMode = value; } }

		public void InitialiseCustomComponents()
		{
			Assembly Assembly = Assembly.GetExecutingAssembly();

			// The order the panels are added here is the order RepositionLayout lays out their
			// icons.
			XYPanel = new XYControl(this);
			ControlPanels.Add(XYPanel);

			BrightnessPanel = new BrightnessControl(this);
			ControlPanels.Add(BrightnessPanel); 

			PhasePanel = new PhaseControl(this);
			ControlPanels.Add(PhasePanel);

			RGBPanel = new RGBControl(this);
			ControlPanels.Add(RGBPanel);

			EDIDPanel = new EDIDControl(this);
			ControlPanels.Add(EDIDPanel);

			CustomControlsAreDefined = true;
		}

		public void RepositionLayout()
		{
			if (CustomControlsAreDefined == true)
			{
				int ControlSpacing = GALMEREX.NET.Layout.GetItemInt(GALMEREX.NET.Layout.ScreenItem.GENERAL, GALMEREX.NET.Layout.ItemComponent.CONTROL_SPACING);
				Rectangle R = GALMEREX.NET.Layout.GetItemRectangle(_BackgroundControl, GALMEREX.NET.Layout.ScreenItem.RIGHT_PANEL);

				this.Location = new Point(R.Left,R.Top);
				this.Size = new Size(R.Width,R.Height);

				// Starts at the border thickness; each PositionIcon call moves this value forward
				// through the ref parameter, so after the loop it lies past the last icon.
				int Location = Thickness;

				foreach(GALMEREXControl Control in ControlPanels)
					Control.PositionIcon(ref Location);

				// All controls share one start position just past the icons; if the icons end at
				// 204 and the spacing is 25, every panel's controls begin at 229.
				int ControlLocation = Location + ControlSpacing;
				Location = Thickness;

				foreach (GALMEREXControl Control in ControlPanels)
				{
					Control.ControlPosition = ControlLocation;
					Control.PositionControls();
				}

				DisplayControlPanel();
			}
		}

		public void FocusControlPanel()
		{
			foreach (GALMEREXControl Control in ControlPanels)
				Control.Enable(CurrentPanel);
		}

		public void DisplayControlPanel()
		{
			// Potentially lots of traffic, so reset GALMEREX traffic
			_BackgroundControl.TheData.RegisterActivity();

			foreach (GALMEREXControl Control in ControlPanels)
				Control.Enable(CurrentPanel);

			// Minimised also stops the outline and fill being drawn in GALMEREXPanel.CustomPaint.
			Minimised = CurrentPanel == GALMEREXControl.ControlMode.MINIMISED;

			this.Invalidate();
		}

		public void UpdateControls()
		{
			foreach (GALMEREXControl Control in ControlPanels)
				Control.UpdateControls();

			// UpdateControls may change values that affect enabling, so each panel is re-enabled
			// against CurrentPanel afterwards.
			FocusControlPanel();
		}

		/// <summary>
		/// Sets the Value of the first control in M's list whose Code matches; returns 0 on a match
		/// and -1 when the list is null or no code matches, so later duplicates of a code are left
		/// unchanged.
		/// </summary>
		public int UpdateExistingControl(WinMonitors.PhysicalMonitor M, byte Code, int Value)
		{
			if (M.ListOfControls == null)
			{
				return (-1);
			}
			foreach(WinMonitors.Control Control in M.ListOfControls)
			{
				if (Control.Code == Code)
				{
					Control.Value = Value;
					return (0);
				}
			}
			return (-1);
		}
	}
}
