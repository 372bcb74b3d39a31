using UnityEngine;
using System;

/// <summary>
/// Turns keyboard keys, the second touch and mouse drags into fire and swipe state.
/// </summary>
public class BBInput : AutoDestroySingleton<BBInput>
{
	/// <summary>
	/// Whether or not the bullet boy can fire.
	/// </summary>
	[HideInInspector]
	public bool CanFire = true;

	/// <summary>
	/// Whether the fire button was pressed this frame.
	/// </summary>
	[HideInInspector]
	public bool Fired;

	/// <summary>
	/// Whether the fire button is currently being held.
	/// </summary>
	[HideInInspector]
	public bool Firing;

	[HideInInspector]
	public bool IsTouching;

	[HideInInspector]
	public bool IsSecondaryKeyDown;

	/// <summary>
	/// The time when the fire button was pressed (based on GameTime.FixedTime).
	/// </summary>
	[HideInInspector]
	public float TouchStartTime;

	/// <summary>
	/// The position of the fire button when it was pressed.
	/// </summary>
	[HideInInspector]
	public Vector3 TouchStartPosition;
	
	[HideInInspector]
	public Vector3 CurrentPosition;

	[HideInInspector]
	public Vector3? TouchDownPos;

	private bool swipe;

	public bool Swipe { get { return swipe; } }

	[HideInInspector]
	public bool FingerTrailActive;

	/// <summary>
	/// Keyboard keys used to fire the bullet boy.
	/// </summary>
	private KeyCode[] Keys = { KeyCode.Space, KeyCode.RightShift };
	/// <summary>
	/// RightShift is in both lists, so it fires and sets the secondary key together.
	/// </summary>
	private KeyCode[] SecondaryKeys = { KeyCode.LeftShift, KeyCode.RightShift };

	public event Action<Vector3> OnTouchDown;
	public event Action<Vector3> OnTouchMove;
	public event Action<Vector3> OnTouchUp;

	protected override void Start()
	{
		// At Late priority, LateTick clears Fired after other tickers have read it.
		GlobalTicker.Add( TickerPriority.Late, LateTick );

		TouchStartTime = GameTime.FixedTime;
	}

	/// <summary>
	/// Register a fire button press.
	/// </summary>
	/// <param name='position'>
	/// Position of the bullet boy when the fire button was pressed.
	/// </param>
	public void TouchDown( Vector3 position )
	{
		if( OnTouchDown != null )
		{
			OnTouchDown( position );
		}
		if( SingletonMonoBehaviour<Recorder>.HasInstance() )
		{
			SingletonMonoBehaviour<Recorder>.Instance.TouchDown( position );
		}
		// Listeners and the Recorder hear every press. Firing starts only when allowed and no
		// loading, coin store or store process view is showing.
		if( this.enabled && CanFire && !Gui2.Instance.LoadingView.Visible && !Gui2.Instance.CoinStoreView.Visible && !Gui2.Instance.StoreProcessView.Visible )
		{
			StartFiring( position );
			IsTouching = true;
		}
	}

	public void TouchMove( Vector3 position )
	{
		// Listeners and the Recorder hear a move while the mouse button is held.
		// CurrentPosition updates on every call.
		if( Input.GetMouseButton( 0 ) )
		{
			if( OnTouchMove != null )
			{
				OnTouchMove( position );
			}
			if( SingletonMonoBehaviour<Recorder>.HasInstance() )
			{
				SingletonMonoBehaviour<Recorder>.Instance.TouchMove( position );
			}
		}
		CurrentPosition = position;
	}

	/// <summary>
	/// Register a fire button release.
	/// </summary>
	/// <param name='position'>
	/// Position of the bullet boy when the fire button was released.
	/// </param>
	public void TouchUp( Vector3 position )
	{
		IsTouching = false;
		if( OnTouchUp != null )
		{
			OnTouchUp( position );
		}
		if( SingletonMonoBehaviour<Recorder>.HasInstance() )
		{
			SingletonMonoBehaviour<Recorder>.Instance.TouchUp( position );
		}
		// Release checks only the loading view, so a hold started before a store opened can still
		// end.
		if( this.enabled && CanFire && !Gui2.Instance.LoadingView.Visible )
		{
			StopFiring( position );
		}
	}

	public void SecondaryTouchDown( Vector3 position )
	{
		IsSecondaryKeyDown = true;
	}

	public void SecondaryTouchUp( Vector3 position )
	{
		IsSecondaryKeyDown = false;
	}


	/// <summary>
	/// Fire the bullet boy now, this frame. Only used by the autopilot.
	/// </summary>
	public void Fire()
	{
		// Leaves Fired set but Firing off: a single tap.
		StartFiring( Vector3.zero );
		StopFiring( Vector3.zero );
	}

	public void StartFiring( Vector3 position )
	{
		// Skips the CanFire and view checks that TouchDown applies.
		TouchStartTime = GameTime.FixedTime;
		TouchStartPosition = position;

		Firing = true;
		Fired = true;
	}

	public void StopFiring( Vector3 position )
	{
		Firing = false;
	}

	private void Update()
	{
		// The break means several keys going down in one frame give only one TouchDown.
		foreach (KeyCode key in Keys)
		{
			if( Input.GetKeyDown( key ) )
			{
				TouchDown( Vector3.zero );
				break;
			}
		}

		foreach (KeyCode key in Keys)
		{
			if( Input.GetKeyUp( key ) )
			{
				TouchUp( Vector3.zero );
				break;
			}
		}
		

		foreach (KeyCode key in SecondaryKeys)
		{
			if( Input.GetKeyDown( key ) )
			{
				SecondaryTouchDown( Vector3.zero );
				break;
			}
		}
		
		foreach (KeyCode key in SecondaryKeys)
		{
			if( Input.GetKeyUp( key ) )
			{
				SecondaryTouchUp( Vector3.zero );
				break;
			}
		}

		// Only the second touch fires here.
		if( Input.touchCount >= 2  )
		{
			var touch = Input.touches[1];
			if( touch.phase == TouchPhase.Began )
			{
				TouchDown( touch.position );
			}
			else if( touch.phase == TouchPhase.Ended )
			{
				TouchUp( touch.position );
			}
		}

		// Detect swipes.
		if( Input.GetMouseButtonDown( 0 ) )
		{
			TouchDownPos = Input.mousePosition;
		}
		else if( Input.GetMouseButtonUp( 0 ) )
		{
			TouchDownPos = null;
			swipe = false;
		}

		Vector3 currentPosition = Input.mousePosition;

		if( TouchDownPos.HasValue )
		{
			// A swipe is a drag beyond Screen.width / 30 pixels, using integer division: 32 on a
			// 960-wide screen. Once set, it stays until the button is released.
			swipe = swipe || Vector3.Distance( TouchDownPos.Value, currentPosition ) > Screen.width / 30;
		}
	}

	private void LateTick()
	{
		// Fired stays true for 0.1 s of game time after a press, so a short tap is not missed.
		if( GameTime.FixedTime - TouchStartTime > 0.1f )
		{
			Fired = false;
		}
	}

}
