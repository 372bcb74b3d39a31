using System;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// This defines how cannons rotation will move per map, defining rotation timings among other things.
/// </summary>
[Serializable]
public class CannonRotation {

	/// <summary>
	/// List of directions (in degrees) to cycle through while firing. Clockwise is to the right.
	/// Examples: { 0, 90, 180 }, { 0, -45 }
	/// </summary>
	public float[] ArbitraryDirections;
	/// <summary>
	/// When this has entries, it wins over ArbitraryDirections (see ActualDirections).
	/// </summary>
	public Direction[] Directions = new Direction[1];

    /// <summary>
    /// Invert column movement? (some cannons rotates clockwise, some others counter clockwise)
    /// </summary>
	public bool InvertRotation;

    private bool move = true;
    /// <summary>
    /// Starts stopped? Or starts rotating?
    /// </summary>
    [HideInInspector]
    public bool Move {
        get { return move; }
        // Records StopTime when rotation pauses and StartTime when it resumes. Setting the same
        // value twice changes neither.
        set {
            // keep track of when you stopped rotating so that GetRotationAt properly animates
	        if (move && !value)
	            this.StopTime = GameTime.FixedTime;
            if (!move && value)
                StartTime = GameTime.FixedTime;
	        move = value;

	    }
	}

    /// <summary>
    /// Offset because of "Initial Direction" parameter. In seconds. There's no need to serialize it, because
    /// it doesn't override anything, maps don't define this parameter.
    /// </summary>
    [HideInInspector]
    public float StartTimeOffset;

    /// <summary>
    /// (seconds) (time in which the cannon will be at StartDirOffset)
    /// </summary>
    public float StartTime;

    /// <summary>
    /// Built once and cached. Call ResetDirections after Directions or ArbitraryDirections change.
    /// It may return null when both are empty.
    /// </summary>
    public float[] ActualDirections {
        get {
            if (finalArbitraryDirections == null) {
                if (this.Directions != null && this.Directions.Length > 0) {
                    finalArbitraryDirections = new float[this.Directions.Length];
                    for (int i = 0; i < finalArbitraryDirections.Length; i++) {
                        finalArbitraryDirections[i] = Util.DirectionToAngle(this.Directions[i]);
                    }
                } else
                    finalArbitraryDirections = this.ArbitraryDirections;
            }

            return finalArbitraryDirections;
        }
    }

    public bool Counterclockwise
    {
        get
        {
            if (this.ActualDirections != null && this.ActualDirections.Length > 1)
            {
                // Uses the signed shortest step from the first to the second direction. Example: 0
                // then 350 gives 350, which maps to -10, so counterclockwise.
                var sign = Mathf.Repeat(this.ActualDirections[1] - this.ActualDirections[0], 360);
                if (sign > 180) sign -= 360;
                if (sign < 0) return true;
            }
            return false;
        }
    }

    public void ResetDirections() {
        finalArbitraryDirections = null;
    }

    /// <summary>
    /// This parameter is only for backwards compatiblity, when this was programmed to rotate clockwise
    /// without "ArbitraryDirections" defined.
    /// </summary>
	public float StartDirOffset;

    /// <summary>
    /// (seconds) (time in which it will stop rotating)
    /// </summary>
    public float StopTime;

    /// <summary>
    /// If you specify this value, we will completely override the "TimePerDirection" value, irrespective
    /// of what's in the tweaker.
    /// </summary>
    public float OverrideTimePerDirection;

    /// <summary>
    /// Time between rotation (look in GameVars for this value)
    /// </summary>
    public float TimePerDirection {
        get {
            // Zero means "not set" and falls back to the global value. A result of zero or less
            // makes the cannon act as one direction.
            return this.OverrideTimePerDirection == 0 ? GameVars.RotationTimePerDirection : this.OverrideTimePerDirection;
        }
    }

    /// <summary>
    /// This variable assigns behaviour to Tween movement while rotating
    /// </summary>
    public MovementMode Movement;

    /// <summary>
    /// This visually rotates the cannon dissapeared/invisible Cannoneers for a smoother transition.
    /// Look Spare.unity for an example.
    /// </summary>
    [Range(0, 180)]
    public float VisualLookAhead;

	/// <summary>
	/// Gets the rotation at the specified time.
	/// </summary>
	/// <param name="time">Time.</param>
	public Quaternion LogicAtTime(float time) {
        if (this.OneDirection)
            return FirstDirection;

        if (!this.Move)
            time = this.StopTime;

        time = ToLocalTime(time);
		// Whole elapsed periods, wrapped around the list. Example: local time 2.5 with 1 s per
		// direction and 3 directions gives index 2.
		int current = (int)(time / this.TimePerDirection) % this.ActualDirections.Length;
        return Util.AngleToQuaternion(this.ActualDirections[current]);
	}

    /// <summary>
    /// Duration of the rotation tween, in seconds.
    /// </summary>
    static public float TweenDuration = 0.5f;

    /// <summary>
    /// View angle/rotation, we use this, so cannons rotations will be smoother within time.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public Quaternion ViewAtTime(float time) {
        return ViewAtTime(time, this.Movement);
    }
    public Quaternion ViewAtTime(float time, MovementMode movementMode) {
        if (!Application.isPlaying)
            return LogicAtTime(time);

        if (this.OneDirection)
            return FirstDirection;

        // While stopped, the view is snapped to the direction held at StopTime.
        if (!this.Move) {
            time = this.ToLocalTime(this.StopTime);
            this.lastViewAngle = this.ActualDirections[(int)(time / this.TimePerDirection) % this.ActualDirections.Length];
            return Util.AngleToQuaternion(lastViewAngle);
        }
        else { // keep the code as simple as possible, repeating the stuff a bit when not rotating (do a return before)

            time = ToLocalTime(time);
            var first = this.ActualDirections[(int)(time / this.TimePerDirection) % this.ActualDirections.Length];
            // Shifted by half a period, so each transition is centred on the boundary between two
            // directions.
            var column = (time / this.TimePerDirection) - .5f;

            while (column < 0) column += this.ActualDirections.Length;

            var cfloat = column % 1;

            // cannot use Quaternion Interpolate Vector3, as it uses the shortest way (CW or CCW),
            // and it sometimes can get the longest way. This is an interpolation thing
            if (first == this.lastViewAngle && cfloat >= .5f) {
                return Util.AngleToQuaternion(first);
            }
            else {
                var at = this.ActualDirections[(int)column % this.ActualDirections.Length];
                var next = this.ActualDirections[(int)(column + 1) % this.ActualDirections.Length];

                // we define that the first half it will be needle tweened (speed increase), the other 
                // half it will be linear tweened (constant speed)
                if (movementMode == MovementMode.Tween) {
                    // the linear portion will take less time as we have to "compensate" for the change in speed to keep the average.
                    var tweenDuration = Mathf.Max(TweenDuration, this.TimePerDirection / 5); // TweenDuration might lead to max val
                    var linearPart = tweenDuration / this.TimePerDirection;
                    if (linearPart > 1) linearPart = 1;
                    var tweenPart = 1 - linearPart;

                    if (cfloat > tweenPart / 2 && cfloat < 1 - tweenPart / 2) {
                        var t = Tween.CubicEaseInOut(cfloat - tweenPart / 2, 0, 1, linearPart);
                        this.lastViewAngle = LerpAngle(at, next, t);
                        return Util.AngleToQuaternion(this.lastViewAngle);
                    }
                } else {
                    var before = this.ActualDirections[(int)(column + this.ActualDirections.Length - 1) % this.ActualDirections.Length];
                    var after = this.ActualDirections[(int)(column + 2) % this.ActualDirections.Length];
                    // Ease-in or ease-out only on the side where the rotation reverses, so motion
                    // stays smooth through same-direction runs.
                    var changebefore = this.ChangeDirection(before, at, next);
                    var changeafter = this.ChangeDirection(at, next, after);

                    float t;
                    if (changebefore && changeafter) t = Tween.CubicEaseInOut(cfloat, 0, 1, 1);
                    else if (changebefore) t = -cfloat * cfloat * cfloat + 2 * cfloat * cfloat;
                    else if (changeafter) t = -cfloat * cfloat * cfloat + cfloat * cfloat + cfloat;
                    else t = Tween.Linear(cfloat, 0, 1, 1);

                    this.lastViewAngle = LerpAngle(at, next, t);
                    return Util.AngleToQuaternion(this.lastViewAngle);                     
                }
            }
            // don't let it unspanshot when not rotating
            this.lastViewAngle = first;
            return Util.AngleToQuaternion(this.lastViewAngle);
        }
    }

    // if from b1 to b2 you have to change direction, in a given time b
    // a before .. b [.............] c
    // a .. b [.............] c after
    private bool ChangeDirection(float before, float mid, float after) {
        // True when the two signed steps have opposite signs, meaning the turn reverses at mid.
        float c1 = Mathf.DeltaAngle(before, mid);
        float c2 = Mathf.DeltaAngle(mid, after);
        return (c1 * c2 < 0);
    }

    /// <summary>
    /// Ignore start time offset set by level designer? Used by Levels to make animations synchronized.
    /// </summary>
    public bool IgnoreStartTimeOffset;

    float lastViewAngle;

    [NonSerialized] float[] finalArbitraryDirections;

    bool OneDirection {
        get {
            // Null, a single entry, or no period all mean the cannon never rotates.
            return this.ActualDirections == null || this.ActualDirections.Length <= 1 || TimePerDirection <= 0;
        }
    }

    public Quaternion FirstDirection {
        get {
            var firstAng = (this.ActualDirections != null && this.ActualDirections.Length > 0) ? this.ActualDirections[0] : 0;
            return Util.AngleToQuaternion(firstAng);
        }
    }

    /// <summary>
    /// Start rotating again after a "pause".
    /// </summary>
    public void StartMovingFromNow() {
        this.StartTime = GameTime.FixedTime;
        this.lastViewAngle = (this.ActualDirections != null && this.ActualDirections.Length > 0) ? this.ActualDirections[0] : 0;
        this.Move = true;
    }

    /// <summary>
    /// View Angle from a position to another, used for portals mainly.
    /// </summary>
    /// <param name="time"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public Quaternion ViewAtTimeFromTo(float time, float from, float to) {
        var t = Tween.QuadEaseInOut(time, 0, 1, TweenDuration);
        return Util.AngleToQuaternion(LerpAngle(from, to, t));
    }

    /// <summary>
    /// That's how code should assume time, not like this: time - StartDirOffset * TimePerDirection;
    /// no matter where cannon goes, cannon should always move in the first item of the direction
    /// loop at StartTime. So "ToLocalTime" subtracts "StartTime" from absolute time, StartTime will
    /// always be zero when the cannon goes to the first item in direction loop. Obviously time can
    /// repeat, that's why that while loop might be redundant but necessary for correct code functioning.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private float ToLocalTime(float time) {
        // StartDirOffset is measured in periods. Example: 1.5 with 2 s per direction moves the
        // start by 3 s.
        float startTime = this.StartTime + this.StartDirOffset * this.TimePerDirection;

        // run stock time (this is to support level designers who anomalously wanted to run the cannons
        // at the same time).
        if (this.IgnoreStartTimeOffset == false)
            startTime += StartTimeOffset;

	    time -= startTime;
        while (time < 0) time += this.TimePerDirection * ActualDirections.Length;

        return time;
    }

	private static float LerpAngle(float a, float b, float t) {
	    // Always turns the shortest way. Example: a=350, b=10 gives +20 rather than -340.
	    float num = Mathf.Repeat(b - a, 360f);
	    if (num > 180f) {
	        num -= 360f;
	    }
	    return a + num * t;
    }

	/// <summary>
	/// Make a clone of this instance. We use this method to store the "original"
	/// rotation in the map editor, allowing to escape gracefully from play testing.
	/// </summary>
	public CannonRotation Clone() {
	    return this.DeepClone();
	}
}
