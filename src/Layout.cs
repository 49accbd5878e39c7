/*
 * Fixed layout metrics, colours and rectangles, looked up by a ScreenItem and, for metrics and
 * colours, an ItemComponent. Combinations that are not listed return 0, a fully transparent colour
 * or an empty Rectangle instead of throwing; LayoutException comes only from the explicit checks.
 * GetItemInt measures the primary screen, while GetItemRectangle measures the screen holding the
 * given form. The logo and icon rectangles are built from the left panel or logo rectangle through
 * recursive GetItemRectangle calls.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace GALMEREX.NET
{
	/// <summary>
	/// Raised by Layout when a request cannot be answered or the screen is too small for the panel
	/// layout.
	/// </summary>
	public class LayoutException : Exception
	{
		public	LayoutException()
		{
		}

		public LayoutException(string message)
			: base(message)
		{
		}

		public LayoutException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}


	class Layout
	{
		public enum ScreenItem { GENERAL, ALL_PANELS, LEFT_PANEL,MIDDLE_PANEL,RIGHT_PANEL, BUTTON, DISABLED_BUTTON, NAV_BUTTON, NAV_BUTTON_INACTIVE, LOGO, COMPANY_LOGO, MENU, DASHBOARD, MONITORS, TEST,WEBSITE };
		public enum ItemComponent { BACKGROUND, FOREGROUND, BORDER, SEPARATION, SPIKE_SIZE, MENU_LINE_SPACING, LABEL_WIDTH, LABEL_HEIGHT,TITLE, TEXT, DISABLED_TEXT,CONTROL_SPACING,
										PANEL_HEIGHT, PANEL_WIDTH, GREEN_ICON, PURPLE_ICON, YELLOW_ICON, BLUE_ICON, HELP_BACKGROUND };

		/// <summary>
		/// All panel items and GENERAL share one table, BUTTON defines only BORDER, and anything
		/// else gives 0. For example, PANEL_HEIGHT on a 1080-pixel primary screen is 864.
		/// </summary>
		public static int GetItemInt(ScreenItem Item,ItemComponent Component)
		{
			switch(Item)
			{
				case ScreenItem.LEFT_PANEL:
				case ScreenItem.MIDDLE_PANEL:
				case ScreenItem.RIGHT_PANEL:
				case ScreenItem.GENERAL:
				case ScreenItem.ALL_PANELS:
					switch(Component)
					{
						case ItemComponent.BORDER: return 2;
						case ItemComponent.SEPARATION: return 6;
						case ItemComponent.SPIKE_SIZE: return 6;
						case ItemComponent.MENU_LINE_SPACING: return 40;
						case ItemComponent.LABEL_WIDTH: return 200;
						case ItemComponent.LABEL_HEIGHT: return 25;
						case ItemComponent.CONTROL_SPACING: return 25;
						case ItemComponent.PANEL_HEIGHT: return ((Screen.PrimaryScreen.Bounds.Height * 4)/5);
						case ItemComponent.PANEL_WIDTH:
							// The middle panel's width depends on both side panels, so it comes
							// only from GetItemRectangle.
							if (Item == ScreenItem.MIDDLE_PANEL)
								throw new LayoutException("Shouldn't be asking for MIDDLE_PANEL width directly.");
							
							Rectangle rect = Screen.PrimaryScreen.Bounds;
							// The width based upon the screen size, widened to a quarter if a fifth is too narrow
							int PanelWidth = (rect.Width/5);
							if (PanelWidth < 280)
								PanelWidth = (rect.Width/4);

							return (PanelWidth);
					}
					break;
				case ScreenItem.BUTTON:
					switch(Component)
					{
						case ItemComponent.BORDER: return 1;
					}
					break;
			}

			return (0);
		}

		/// <summary>
		/// Colours are given alpha first, so 220 is slightly see-through and 255 is opaque. The
		/// four icon components share one colour, the opaque form of TITLE, and GENERAL or
		/// ALL_PANELS fall through to the transparent default.
		/// </summary>
		public static Color GetItemColour(ScreenItem Item,ItemComponent Component)
		{
			switch(Item)
			{
				case ScreenItem.LEFT_PANEL:
				case ScreenItem.MIDDLE_PANEL:
				case ScreenItem.RIGHT_PANEL:
					switch(Component)
					{
						// Panels
						case ItemComponent.BACKGROUND: return (Color.FromArgb(220,57,57,57));
						case ItemComponent.BORDER: return (Color.FromArgb(255,255,255,255));
						case ItemComponent.TITLE: return (Color.FromArgb(255,62,171,230));
						case ItemComponent.TEXT: return (Color.White);
						case ItemComponent.DISABLED_TEXT: return (Color.FromArgb(255,100,100,100));
						case ItemComponent.GREEN_ICON: 
						case ItemComponent.PURPLE_ICON: 
						case ItemComponent.YELLOW_ICON: 
						case ItemComponent.BLUE_ICON: return (Color.FromArgb(62,171,230));
						case ItemComponent.HELP_BACKGROUND: return (Color.FromArgb(255,57,57,57));
					}
					break;
				// Buttons
				case ScreenItem.BUTTON:
					switch(Component)
					{
						case ItemComponent.BORDER: return (Color.FromArgb(255,0,255,0));
						case ItemComponent.BACKGROUND: return (Color.FromArgb(255,0,255,0));
						case ItemComponent.FOREGROUND: return (Color.FromArgb(255,255,255,255));
					}
					break;
				case ScreenItem.DISABLED_BUTTON:
					switch(Component)
					{
						case ItemComponent.BORDER: return (Color.FromArgb(220,127,127,127));
						case ItemComponent.BACKGROUND: return (Color.FromArgb(220,127,127,127));
						case ItemComponent.FOREGROUND: return (Color.FromArgb(220,57,57,57));
					}
					break;
				case ScreenItem.NAV_BUTTON:
					switch(Component)
					{
						case ItemComponent.BORDER: return (Color.FromArgb(220,255,255,255));
						case ItemComponent.BACKGROUND: return (Color.FromArgb(220,255,255,255));
						case ItemComponent.FOREGROUND: return (Color.FromArgb(220,57,57,57));
					}
					break;
				// A greyed navigation button, at the end of the list it scrolls
				case ScreenItem.NAV_BUTTON_INACTIVE:
					switch(Component)
					{
						case ItemComponent.BACKGROUND: return (Color.FromArgb(220,127,127,127));
						case ItemComponent.FOREGROUND: return (Color.FromArgb(220,57,57,57));
					}
					break;
			}
			return(Color.FromArgb(0,0,0,0));
		}

		/// <summary>
		/// On a 1920 by 1080 screen, the left panel is (0, 108, 384, 864), the right panel is
		/// (1536, 108, 384, 864), and the middle panel sits between them.
		/// </summary>
		public static Rectangle GetItemRectangle(System.Windows.Forms.Form Form, ScreenItem Item)
		{
			Rectangle ScreenRectangle = Screen.FromControl(Form).Bounds;

			switch(Item)
			{
				case ScreenItem.LEFT_PANEL:
				case ScreenItem.MIDDLE_PANEL:
				case ScreenItem.RIGHT_PANEL:
					// Want three panels occupying a middle area of the screen.
					// The centre will be where there is the vertical hex image, 
					// left and right will be spread out windows

					// Thing is, other things will want to know about the position of the panels in the middle
					// so we'll put the logic in here.
					int Separation = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);
					int Width;
					int Height;
					int Left,Top;

					switch(Item)
					{
						case ScreenItem.LEFT_PANEL: 
							// Take 1/5th as size
							Width = (ScreenRectangle.Width * 2) / 10;
							Height = (ScreenRectangle.Height * 8) / 10;
							// On left hand edge
							Left = 0;
							Top = (ScreenRectangle.Height - Height) / 2;

							// Quick error check
							if (ScreenRectangle.Width < Width*3)
								throw new LayoutException("Monitor X resolution not large enough for left panel layout.");
							if (ScreenRectangle.Height < Height)
								throw new LayoutException("Monitor Y resolution not large enough for left panel layout.");

							return (new Rectangle(Left,Top,Width,Height));
							break;
						case ScreenItem.MIDDLE_PANEL:
							// Take whatever is left after left rect is taken to account for spacing and all that
							Int32 LeftWidth = GetItemInt(ScreenItem.LEFT_PANEL,ItemComponent.PANEL_WIDTH);
							Int32 RightWidth = GetItemInt(ScreenItem.RIGHT_PANEL,ItemComponent.PANEL_WIDTH);

							// The middle panel starts where the left one ends and is 6 narrower
							// than the space between the side panels: 1152 minus 6 gives 1146,
							// ending at 1530 and leaving a 6-pixel gap before 1536.
							Width = (ScreenRectangle.Width * 6)/10 - Separation;
							Height = (ScreenRectangle.Height * 8) / 10;
							// Left hand edge aligned to right hand edge of left panel
							Left = (ScreenRectangle.Width * 2) / 10;
							Top = (ScreenRectangle.Height - Height) / 2;

							return (new Rectangle(Left,Top,Width,Height));
							break;
						case ScreenItem.RIGHT_PANEL: 
							Width = (ScreenRectangle.Width * 2) / 10;
							Height = (ScreenRectangle.Height * 8) / 10;
							// On right hand edge
							Left = ScreenRectangle.Width  - Width;
							Top = (ScreenRectangle.Height - Height) / 2;

							// Quick error check
							if (ScreenRectangle.Width < Width*3)
								throw new LayoutException("Monitor X resolution not large enough for right panel layout.");
							if (ScreenRectangle.Height < Height)
								throw new LayoutException("Monitor Y resolution not large enough for right panel layout.");

							return (new Rectangle(Left,Top,Width,Height));
							break;
					}
					break;
				case ScreenItem.LOGO:
					// The logo is centred across the left panel's width minus the separation: (384
					// - 6 - 175) / 2 = 101, at 20 from the top. Left is worked out from the width
					// alone, not from the panel's screen position.
					Rectangle LeftPanelLoc = GetItemRectangle(Form,ScreenItem.LEFT_PANEL);
					int middleSep = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 175;
					Height = 79;
					Left = (LeftPanelLoc.Width-middleSep-Width) / 2;
					Top = 20;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.COMPANY_LOGO:
					Rectangle LeftPanelLoc2 = GetItemRectangle(Form,ScreenItem.LEFT_PANEL);
					int middleSep2 = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					// With a 384 by 864 left panel, Left is (384 - 6 - 186) / 2 = 96 and Top is
					// 864 - 50 = 814.
					Width = 186;
					Height = 28;
					Left = (LeftPanelLoc2.Width-middleSep2-Width) / 2;
					Top = LeftPanelLoc2.Height - 50;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.MENU: 
					// The icon rectangles stack below the logo at offsets of 40, 90, 140 and 190.
					// With the logo's bottom at 99, MENU sits at 139, MONITORS at 189, TEST at 239
					// and WEBSITE at 289.
					Rectangle LogoLocation = GetItemRectangle(Form,ScreenItem.LOGO);
					int middleSeparation = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 28;
					Height = 30;
					Left = 30;
					Top = LogoLocation.Bottom + 40;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.DASHBOARD:
					// This uses the same offset as MENU, so DASHBOARD returns the same rectangle
					// as MENU.
					Rectangle MenuToDash = GetItemRectangle(Form,ScreenItem.LOGO);
					int middleSeparationDash = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 28;
					Height = 30;
					Left = 30;
					Top = MenuToDash.Bottom + 40;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.MONITORS:
					Rectangle MenuToMonitors = GetItemRectangle(Form,ScreenItem.LOGO);
					int middleSeparationMonitors = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 28;
					Height = 30;
					Left = 30;
					Top = MenuToMonitors.Bottom + 90;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.TEST:
					Rectangle MenuToTest = GetItemRectangle(Form,ScreenItem.LOGO);
					int middleSeparationTest = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 28;
					Height = 30;
					Left = 30;
					Top = MenuToTest.Bottom + 140;

					return (new Rectangle(Left,Top,Width,Height));
					break;
				case ScreenItem.WEBSITE:
					Rectangle MenuToSite = GetItemRectangle(Form,ScreenItem.LOGO);
					int middleSeparationSite = GetItemInt(ScreenItem.MIDDLE_PANEL,ItemComponent.SEPARATION);

					Width = 28;
					Height = 30;
					Left = 30;
					Top = MenuToSite.Bottom + 190;

					return (new Rectangle(Left,Top,Width,Height));
					break;
			}
			// Reached for GENERAL, ALL_PANELS and the button items, which have no rectangle, so
			// callers get an empty Rectangle at (0, 0).
			return (new Rectangle());
		}
	}
}
