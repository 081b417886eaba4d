/*
 * Wraps one XInput pad slot as an IPlatformInput, turning two successive polled GamePadStates into
 * pressed, held and released queries. UpdateKeyStates must run once per frame before any query: it
 * shifts the current state into the previous one and polls again, and each query compares the two.
 * Direction queries read the left stick or the D-pad depending on which one is flagged as in use,
 * while action queries go through a remappable table from input type to XInputButton. Bindings can
 * be written to and restored from a JoystickProfile, and connection changes are reported through a
 * static event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using XInputDotNetPure;

namespace Platform
{

	public class XInputController : UserInput, IPlatformInput
	{
		/// <summary>
		/// The event is static, so a handler receives changes from every instance: the controller
		/// whose connection flag changed and its new state. It is raised only from UpdateKeyStates.
		/// </summary>
		public delegate void OnControllerConnectionDelegate( IPlatformInput aInput, bool aIsConnected );
		public static event OnControllerConnectionDelegate OnControllerEvent;

		/// <summary>
		/// Number supplied by the creator, used for ControllerID and DisplayName; m_xinputID is the
		/// slot that is actually polled.
		/// </summary>
		private int m_controllerID;
		private PlayerIndex m_xinputID;
		/// <summary>
		/// Stays -1 until AssociateWithPlayer sets it.
		/// </summary>
		private int m_playerID;

		private Dictionary <PlayerInput.INPUT_TYPE, XInputButton> m_keyBindings;
		/// <summary>
		/// Current and previous polled states; every edge query needs both, and UpdateKeyStates
		/// advances them together.
		/// </summary>
		private GamePadState m_padState;
		private GamePadState m_prevPadState;
		/// <summary>
		/// Choose the source of direction queries. Each flag is set only while the other is false,
		/// both in UpdateKeyStates and in the Pressed getters, so the two are never true at once.
		/// </summary>
		private bool m_usingStick;
		private bool m_usingDPad;
		/// <summary>
		/// Starts true, so if the pad is gone by the first UpdateKeyStates the event fires with
		/// false.
		/// </summary>
		private bool m_isPadConnected;

		/// <summary>
		/// A trigger counts as pressed above 0.75 of its travel; a stick axis counts as pushed
		/// beyond plus or minus 0.25.
		/// </summary>
		private readonly float kTriggersActionRange = 0.75f;
		private readonly float kSticksActionRange = 0.25f;

		public XInputController ( int aControllerID, PlayerIndex aXInputID )
		{
			m_controllerID = aControllerID;
			m_playerID = -1;

			m_xinputID = aXInputID;
			m_usingStick = false;
			m_usingDPad = false;

			// The argument is only the initial capacity; the entries come from ResetKeyBindings.
			m_keyBindings = new Dictionary< PlayerInput.INPUT_TYPE, XInputButton >( 20 );

			// Polled here so that the first UpdateKeyStates moves a real reading into
			// m_prevPadState.
			m_padState = GamePad.GetState( m_xinputID );
			m_isPadConnected = true;

			ResetKeyBindings();
		}

		public int ControllerID
		{
			get { return m_controllerID; }
		}

		public int PlayerID
		{
			get { return m_playerID; }
		}

		public ButtonStyle InputStyle
		{
			get { return ButtonStyle.XInput; }
		}

		public string DisplayName
		{
			// Shown one-based: controller ID 0 displays as "XBOX Controller #1".
			get { return "XBOX Controller #" + ( m_controllerID + 1 ); }
		}

		/// <summary>
		/// Maps a logical button to the matching field of the given state, so the same button can
		/// be read from either frame. Triggers are analog and become a button through the 0.75
		/// threshold: 0.8 reads Pressed, 0.7 Released. A value matching no case reads Released.
		/// </summary>
		public XInputDotNetPure.ButtonState GetButtonState ( XInputButton aBtn, XInputDotNetPure.GamePadState aPadState )
		{
			XInputDotNetPure.ButtonState lState = XInputDotNetPure.ButtonState.Released;

			switch ( aBtn )
			{
			case ( XInputButton.A ) : { lState = aPadState.Buttons.A; } break;
			case ( XInputButton.B ) : { lState = aPadState.Buttons.B; } break;
			case ( XInputButton.X ) : { lState = aPadState.Buttons.X; } break;
			case ( XInputButton.Y ) : { lState = aPadState.Buttons.Y; } break;
			case ( XInputButton.RB ) : { lState = aPadState.Buttons.RightShoulder; } break;
			case ( XInputButton.LB ) : { lState = aPadState.Buttons.LeftShoulder; } break;
			case ( XInputButton.Start ) : { lState = aPadState.Buttons.Start; } break;
			case ( XInputButton.Guide ) : { lState = aPadState.Buttons.Guide; } break;
			case ( XInputButton.Back ) : { lState = aPadState.Buttons.Back; } break;
			case ( XInputButton.LS ) : { lState = aPadState.Buttons.LeftStick; } break;
			case ( XInputButton.RS ) : { lState = aPadState.Buttons.RightStick; } break;
			case ( XInputButton.DPadDown ) : { lState = aPadState.DPad.Down; } break;
			case ( XInputButton.DPadUp ) : { lState = aPadState.DPad.Up; } break;
			case ( XInputButton.DPadLeft ) : { lState = aPadState.DPad.Left; } break;
			case ( XInputButton.DPadRight ) : { lState = aPadState.DPad.Right; } break;
			case ( XInputButton.LT ) : { lState = aPadState.Triggers.Left > kTriggersActionRange ? XInputDotNetPure.ButtonState.Pressed : XInputDotNetPure.ButtonState.Released; } break;
			case ( XInputButton.RT ) : { lState = aPadState.Triggers.Right > kTriggersActionRange ? XInputDotNetPure.ButtonState.Pressed : XInputDotNetPure.ButtonState.Released; } break;
			}

			return lState;
		}
		
		/// <summary>
		/// Returns the state read by the last UpdateKeyStates, or by the constructor before the
		/// first update.
		/// </summary>
		public GamePadState GetGamePadState ()
		{
			return m_padState;
		}

		/// <summary>
		/// While the D-pad is not in use, left-stick X crossing from below 0.25 to above it counts
		/// as a press and also sets m_usingStick, so reading this getter changes state; previous
		/// 0.1 and current 0.6 returns true. Otherwise a stick in use yields false, and with
		/// neither source in use a Released to Pressed change of D-pad right is reported.
		/// </summary>
		public bool RightPressed
		{
			get
			{
				if (!m_usingDPad)
				{
					if (m_prevPadState.ThumbSticks.Left.X < kSticksActionRange)
					{
						if (m_padState.ThumbSticks.Left.X > kSticksActionRange)
						{
							m_usingStick = true;
							return true;
						}
					}
				}
				if (m_usingStick)
				{
					return false;
				}

				return (GetButtonState( XInputButton.DPadRight, m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
						( GetButtonState( XInputButton.DPadRight, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}

		/// <summary>
		/// Held means beyond the threshold in both frames for the stick, or D-pad right pressed in
		/// both frames; with neither source flagged the result is false.
		/// </summary>
		public bool RightDown
		{
			get
			{
				if (m_usingStick)
				{
					return (m_prevPadState.ThumbSticks.Left.X > kSticksActionRange) && ( m_padState.ThumbSticks.Left.X > kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadRight, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					( GetButtonState( XInputButton.DPadRight, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}

		/// <summary>
		/// Release is the stick falling back under 0.25 from above it, or D-pad right going from
		/// Pressed to Released; with neither source flagged it is false.
		/// </summary>
		public bool RightRelease
		{
			get
			{
				if (m_usingStick)
				{
					return ( m_prevPadState.ThumbSticks.Left.X > kSticksActionRange ) && ( m_padState.ThumbSticks.Left.X < kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadRight, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
						(GetButtonState( XInputButton.DPadRight, m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}

		/// <summary>
		/// Mirrors RightPressed on the negative X side: crossing from above -0.25 to below it is a
		/// press, and D-pad left is the fallback.
		/// </summary>
		public bool LeftPressed
		{
			get
			{
				if (!m_usingDPad)
				{
					if (m_prevPadState.ThumbSticks.Left.X > -kSticksActionRange)
					{
						if (m_padState.ThumbSticks.Left.X < -kSticksActionRange)
						{
							m_usingStick = true;
							return true;
						}
					}
				}
				if (m_usingStick)
				{
					return false;
				}

				return (GetButtonState( XInputButton.DPadLeft, m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
						( GetButtonState( XInputButton.DPadLeft, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		/// <summary>
		/// Same pattern as RightDown and RightRelease, tested against -0.25 and D-pad left.
		/// </summary>
		public bool LeftDown
		{
			get
			{
				if (m_usingStick)
				{
					return (m_prevPadState.ThumbSticks.Left.X < -kSticksActionRange) && ( m_padState.ThumbSticks.Left.X < -kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadLeft, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					( GetButtonState( XInputButton.DPadLeft, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}

		public bool LeftRelease
		{
			get
			{
				if (m_usingStick)
				{
					return ( m_prevPadState.ThumbSticks.Left.X < -kSticksActionRange ) && ( m_padState.ThumbSticks.Left.X > -kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadLeft, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					(GetButtonState( XInputButton.DPadLeft, m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}

		/// <summary>
		/// Mirrors RightPressed on positive Y with D-pad up as the fallback.
		/// </summary>
		public bool UpPressed
		{
			get
			{
				if (!m_usingDPad)
				{
					if (m_prevPadState.ThumbSticks.Left.Y < kSticksActionRange)
					{
						if (m_padState.ThumbSticks.Left.Y > kSticksActionRange)
						{
							m_usingStick = true;
							return true;
						}
					}
				}
				if (m_usingStick)
				{
					return false;
				}

				return (GetButtonState( XInputButton.DPadUp, m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
						( GetButtonState( XInputButton.DPadUp, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool UpDown
		{
			get
			{
				if (m_usingStick)
				{
					return (m_prevPadState.ThumbSticks.Left.Y > kSticksActionRange) && ( m_padState.ThumbSticks.Left.Y > kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadUp, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					( GetButtonState( XInputButton.DPadUp, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}

		public bool UpRelease
		{
			get
			{
				if (m_usingStick)
				{
					return ( m_prevPadState.ThumbSticks.Left.Y > kSticksActionRange ) && (m_padState.ThumbSticks.Left.Y < kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadUp, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 (GetButtonState( XInputButton.DPadUp, m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}

		/// <summary>
		/// Mirrors RightPressed on negative Y: crossing from above -0.25 to below it, with D-pad
		/// down as the fallback.
		/// </summary>
		public bool DownPressed
		{
			get
			{

				if (!m_usingDPad)
				{
					if (m_prevPadState.ThumbSticks.Left.Y > -kSticksActionRange)
					{
						if ( m_padState.ThumbSticks.Left.Y < -kSticksActionRange )
						{
							m_usingStick = true;
							return true;
						}
					}
				}
				if (m_usingStick)
				{
					return false;
				}

				return (GetButtonState( XInputButton.DPadDown, m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
						( GetButtonState( XInputButton.DPadDown, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool DownDown
		{
			get
			{
				if (m_usingStick)
				{
					return (m_prevPadState.ThumbSticks.Left.Y < -kSticksActionRange) && ( m_padState.ThumbSticks.Left.Y < -kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadDown, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					( GetButtonState( XInputButton.DPadDown, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}

		public bool DownRelease
		{
			get
			{
				if (m_usingStick)
				{
					return ( m_prevPadState.ThumbSticks.Left.Y < -kSticksActionRange ) && ( m_padState.ThumbSticks.Left.Y > -kSticksActionRange );
				}
				if (!m_usingDPad)
				{
					return false;
				}
				return (GetButtonState( XInputButton.DPadDown, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					( GetButtonState( XInputButton.DPadDown, m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}
		
		/// <summary>
		/// Action queries look up the bound button in m_keyBindings and read it in both frames:
		/// Pressed means Released then Pressed, Down means Pressed in both, Release means Pressed
		/// then Released. Kick, Jump, Special and Super repeat the same pattern with their own
		/// bindings.
		/// </summary>
		public bool PunchPressed
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool PunchDown
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool PunchRelease
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ], m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}
		
		public bool KickPressed
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool KickDown
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool KickRelease
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ], m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}
		
		public bool JumpPressed
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool JumpDown
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool JumpRelease
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ], m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}

		public bool SpecialPressed
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool SpecialDown
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool SpecialRelease
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ], m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}
		
		public bool SuperSpecialPressed
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool SuperSpecialDown
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_padState ) == XInputDotNetPure.ButtonState.Pressed );
			}
		}
		
		public bool SuperSpecialRelease
		{
			get
			{
				return ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) &&
					 ( GetButtonState( m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ], m_padState ) == XInputDotNetPure.ButtonState.Released );
			}
		}

		/// <summary>
		/// True on an edge of the A button or of the Jump binding; with the default bindings Jump
		/// is also A, so rebinding Jump adds a second button for this action.
		/// </summary>
		public bool GUIActionPress
		{
			get
			{
				return ( ( GetButtonState( XInputButton.A, m_prevPadState ) == XInputDotNetPure.ButtonState.Released )  &&
					 ( GetButtonState( XInputButton.A, m_padState ) == XInputDotNetPure.ButtonState.Pressed ) ) || ( JumpPressed );
			}
		}

		public bool GUIActionHeld
		{
			get
			{
				return ( ( GetButtonState( XInputButton.A, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed )  &&
					 ( GetButtonState( XInputButton.A, m_padState ) == XInputDotNetPure.ButtonState.Pressed ) ) || ( JumpDown ) ;
			}
		}

		public bool GUIActionRelease
		{
			get
			{
				return ( ( GetButtonState( XInputButton.A, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed )  &&
					 ( GetButtonState( XInputButton.A, m_padState ) == XInputDotNetPure.ButtonState.Released ) ) || ( JumpRelease );
			}
		}

		/// <summary>
		/// The back action is button B or the Punch binding, which is X by default.
		/// </summary>
		public bool GUIBackPress
		{
			get
			{
				return ( ( GetButtonState( XInputButton.B, m_prevPadState ) == XInputDotNetPure.ButtonState.Released )  &&
					 ( GetButtonState( XInputButton.B, m_padState ) == XInputDotNetPure.ButtonState.Pressed ) ) || ( PunchPressed );
			}
		}
		
		public bool GUIBackHeld
		{
			get
			{
				return ( ( GetButtonState( XInputButton.B, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed )  &&
					 ( GetButtonState( XInputButton.B, m_padState ) == XInputDotNetPure.ButtonState.Pressed ) ) || ( PunchDown );
			}
		}
		
		public bool GUIBackRelease
		{
			get
			{
				return ( ( GetButtonState( XInputButton.B, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed )  &&
					 ( GetButtonState( XInputButton.B, m_padState ) == XInputDotNetPure.ButtonState.Released ) ) || ( PunchRelease );
			}
		}

		/// <summary>
		/// Start is read directly rather than through the binding table, so it cannot be remapped.
		/// </summary>
		public bool StartPress
		{
			get
			{
				return ( ( GetButtonState( XInputButton.Start, m_prevPadState ) == XInputDotNetPure.ButtonState.Released )  &&
					( GetButtonState( XInputButton.Start, m_padState ) == XInputDotNetPure.ButtonState.Pressed ) );
			}
		}

		/// <summary>
		/// Casts the int code to INPUT_TYPE and forwards to the matching edge query; only
		/// directions, the two GUI actions and START have cases, so punch, kick and the other
		/// action codes return false here.
		/// </summary>
		public bool GetButtonPressed ( int aKeyCode )
		{
			bool lPressed = false;

			switch ( (PlayerInput.INPUT_TYPE)( aKeyCode ) )
			{

			case ( PlayerInput.INPUT_TYPE.DOWN ) : { lPressed = this.DownPressed; } break;
			case ( PlayerInput.INPUT_TYPE.UP ) : { lPressed = this.UpPressed; } break;
			case ( PlayerInput.INPUT_TYPE.LEFT ) : { lPressed = this.LeftPressed; } break;
			case ( PlayerInput.INPUT_TYPE.RIGHT ) : { lPressed = this.RightPressed; } break;

			case ( PlayerInput.INPUT_TYPE.GUIACTION ) : { lPressed = this.GUIActionPress; } break;
			case ( PlayerInput.INPUT_TYPE.GUIBACK ) : { lPressed = this.GUIBackPress; } break;
			case ( PlayerInput.INPUT_TYPE.START ) : { lPressed = this.StartPress; } break;
			default:
				{
					lPressed = false;
				} break;
			}
		
			return lPressed;
		}

		/// <summary>
		/// Held counterpart of GetButtonPressed; START has no case here and always returns false.
		/// </summary>
		public bool GetButtonHeld ( int aKeyCode )
		{
			bool lPressed = false;
			
			switch ( (PlayerInput.INPUT_TYPE)( aKeyCode ) )
			{
				
			case ( PlayerInput.INPUT_TYPE.DOWN ) : { lPressed = this.DownDown; } break;
			case ( PlayerInput.INPUT_TYPE.UP ) : { lPressed = this.UpDown; } break;
			case ( PlayerInput.INPUT_TYPE.LEFT ) : { lPressed = this.LeftDown; } break;
			case ( PlayerInput.INPUT_TYPE.RIGHT ) : { lPressed = this.RightDown; } break;

			case ( PlayerInput.INPUT_TYPE.GUIACTION ) : { lPressed = this.GUIActionHeld; } break;
			case ( PlayerInput.INPUT_TYPE.GUIBACK ) : { lPressed = this.GUIBackHeld; } break;
			default:
				{
					lPressed = false;
				} break;
			}
			
			return lPressed;
		}

		/// <summary>
		/// Release counterpart; as in GetButtonHeld, START falls to the default and returns false.
		/// </summary>
		public bool GetButtonRelease ( int aKeyCode )
		{
			bool lPressed = false;
			
			switch ( (PlayerInput.INPUT_TYPE)( aKeyCode ) )
			{
				
			case ( PlayerInput.INPUT_TYPE.DOWN ) : { lPressed = this.DownRelease; } break;
			case ( PlayerInput.INPUT_TYPE.UP ) : { lPressed = this.UpRelease; } break;
			case ( PlayerInput.INPUT_TYPE.LEFT ) : { lPressed = this.LeftRelease; } break;
			case ( PlayerInput.INPUT_TYPE.RIGHT ) : { lPressed = this.RightRelease; } break;

			case ( PlayerInput.INPUT_TYPE.GUIACTION ) : { lPressed = this.GUIActionRelease; } break;
			case ( PlayerInput.INPUT_TYPE.GUIBACK ) : { lPressed = this.GUIBackRelease; } break;
			default:
				{
					lPressed = false;
				} break;
			}
			
			return lPressed;
		}

		/// <summary>
		/// The raw variants skip the binding table and test a physical button directly, with the
		/// same two-frame rules.
		/// </summary>
		public bool GetRawButtonPressed ( XInputButton aBtn )
		{
			return ( GetButtonState( aBtn, m_prevPadState ) == XInputDotNetPure.ButtonState.Released ) && ( GetButtonState( aBtn, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
		}

		public bool GetRawButtonHeld ( XInputButton aBtn )
		{
			return ( GetButtonState( aBtn, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) && ( GetButtonState( aBtn, m_padState ) == XInputDotNetPure.ButtonState.Pressed );
		}

		public bool GetRawButtonRelease ( XInputButton aBtn )
		{
			return ( GetButtonState( aBtn, m_prevPadState ) == XInputDotNetPure.ButtonState.Pressed ) && ( GetButtonState( aBtn, m_padState ) == XInputDotNetPure.ButtonState.Released );
		}

		public void ResetAll ()
		{

		}
		
		/// <summary>
		/// Overwrites the bound entries with their defaults. The constructor calls it, so every key
		/// that the action and GUI getters index is present before the first query.
		/// </summary>
		public void ResetKeyBindings ()
		{
			m_keyBindings[ PlayerInput.INPUT_TYPE.PUNCH ] = XInputButton.X;
			m_keyBindings[ PlayerInput.INPUT_TYPE.KICK ] = XInputButton.Y;
			m_keyBindings[ PlayerInput.INPUT_TYPE.JUMP ] = XInputButton.A;
			m_keyBindings[ PlayerInput.INPUT_TYPE.SPECIAL ] = XInputButton.RB;
			m_keyBindings[ PlayerInput.INPUT_TYPE.SUPER ] = XInputButton.B;
			
			m_keyBindings[ PlayerInput.INPUT_TYPE.GUIACTION ] = XInputButton.A;
			m_keyBindings[ PlayerInput.INPUT_TYPE.GUIBACK ] = XInputButton.B;
		}

		public void AssociateWithPlayer ( int aPlayerID )
		{
			m_playerID = aPlayerID;
		}

		/// <summary>
		/// Directions and START are fixed and the call is ignored for them. Any other type stores
		/// the int cast to XInputButton with no range check, and a code matching no GetButtonState
		/// case then always reads Released.
		/// </summary>
		public void SetKeyBinding ( PlayerInput.INPUT_TYPE aKey, int aKeyCode )
		{
			switch ( aKey )
			{
			case ( PlayerInput.INPUT_TYPE.UP ) : 
			case ( PlayerInput.INPUT_TYPE.DOWN ) : 
			case ( PlayerInput.INPUT_TYPE.LEFT ) : 
			case ( PlayerInput.INPUT_TYPE.RIGHT ) : 
			case ( PlayerInput.INPUT_TYPE.START ) :
				{
					return;
				}
			default:
				{
					m_keyBindings[ aKey ] = (XInputButton)(aKeyCode);
				} break;
			}

		}

		/// <summary>
		/// Directions and START report the fixed code 16 rather than a stored entry. Other types
		/// read the table, and a type that was never bound makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public int GetKeyBinding ( PlayerInput.INPUT_TYPE aKey )
		{
			switch ( aKey )
			{
			case ( PlayerInput.INPUT_TYPE.UP ) : 
			case ( PlayerInput.INPUT_TYPE.DOWN ) : 
			case ( PlayerInput.INPUT_TYPE.LEFT ) : 
			case ( PlayerInput.INPUT_TYPE.RIGHT ) : 
			case ( PlayerInput.INPUT_TYPE.START ) :
				{
					return 16;
				}
			default:
				{
					return (int)(m_keyBindings[ aKey ]);
				}
			}
			
		}
		
		public void SetAxisBinding ( PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection )
		{
			
		}
		
		public string GetAxisBinding ( PlayerInput.INPUT_TYPE aKey, out float aAxisDirection )
		{
			aAxisDirection = 0f;
			return string.Empty;
		}

		/// <summary>
		/// Must run once per frame before the queries. The stick and D-pad flags are computed from
		/// m_padState before it is shifted, so afterwards they describe the frame now in
		/// m_prevPadState, and that is what lets a release be seen: stick X at 0.5 sets
		/// m_usingStick, and a next reading of 0.1 makes RightRelease true.
		/// </summary>
		public void UpdateKeyStates ()
		{	
			// A flag is recomputed only while the other is false, so the source in use keeps
			// control until it returns to rest: the stick inside 0.25 on both axes, or no D-pad
			// direction pressed.
			if (!m_usingDPad)
			{
				GamePadThumbSticks.StickValue lVal = m_padState.ThumbSticks.Left;
				m_usingStick = Mathf.Abs(lVal.X) > kSticksActionRange ||
					Mathf.Abs(lVal.Y) > kSticksActionRange;
			}
			if (!m_usingStick)
			{
				m_usingDPad = 
					GetButtonState( XInputButton.DPadLeft, m_padState ) == XInputDotNetPure.ButtonState.Pressed ||
						GetButtonState( XInputButton.DPadRight, m_padState ) == XInputDotNetPure.ButtonState.Pressed ||
						GetButtonState( XInputButton.DPadUp, m_padState ) == XInputDotNetPure.ButtonState.Pressed ||
						GetButtonState( XInputButton.DPadDown, m_padState ) == XInputDotNetPure.ButtonState.Pressed;
			}

			// The event fires only when the flag differs from the one stored on the previous call,
			// and the stored flag is updated whether or not anyone is subscribed.
			bool lIsConnected = m_padState.IsConnected;
			if (lIsConnected != m_isPadConnected)
			{
				if (OnControllerEvent != null)
				{
					OnControllerEvent.Invoke( this, lIsConnected );
				}
			}
			
			m_isPadConnected = lIsConnected;

			m_prevPadState = m_padState;
			m_padState = GamePad.GetState( m_xinputID );
		}

		/// <summary>
		/// Passes both motor strengths unchanged to XInput for this slot.
		/// </summary>
		public void SetRumble ( float aLeftMotor, float aRightMotor )
		{
			GamePad.SetVibration( m_xinputID, aLeftMotor, aRightMotor );
		}

		public void PlayAudio ( AudioClip aClip )
		{

		}

		/// <summary>
		/// Writes one entry for each INPUT_TYPE from UP through value 9 as a decimal string under
		/// this pad's display name; directions and START are written as 16.
		/// </summary>
		public void GenerateProfile ( SaveData.JoystickProfile aProfile )
		{
			aProfile.SetProfileName( DisplayName );

			for ( PlayerInput.INPUT_TYPE lIn = PlayerInput.INPUT_TYPE.UP; lIn <= (PlayerInput.INPUT_TYPE)9; lIn++ )
			{
				int lCode = GetKeyBinding( lIn );
				
				aProfile.SetKeyBinding( lIn, lCode.ToString() );
			}
			
		}

		/// <summary>
		/// Splits each saved entry on '|'. Entries with exactly two parts are skipped; otherwise
		/// the first part is parsed as an int and applied. For example, "2" rebinds to code 2,
		/// "a|b" is skipped, and unparsable text leaves the binding unchanged. SetKeyBinding then
		/// ignores directions and START.
		/// </summary>
		public void RestoreFromProfile ( SaveData.JoystickProfile aProfile )
		{
			for ( PlayerInput.INPUT_TYPE lIn = PlayerInput.INPUT_TYPE.UP; lIn <= (PlayerInput.INPUT_TYPE)9; lIn++ )
			{
				string[] lBindings = aProfile.GetKeyBinding( lIn ).Split( '|' );
				
				if (lBindings.Length == 2)
				{
					continue;
				}

				int lResult = 0;
				
				if (int.TryParse(lBindings[ 0 ], out lResult))
				{
					SetKeyBinding( lIn, lResult );
				}
			}
		}
	}
}
