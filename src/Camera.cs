using System;

namespace LiveForSpeed.InSim.Garnelin
{
	/// <summary>
	/// Holds information about the position of a camera
	/// </summary>
    public class Camera
    {
		/// <summary>
		/// ViewedPlayerID that indicates that no player is viewed
		/// </summary>
		public const byte NoViewedPlayer = 0;
		/// <summary>
		/// ViewedPlayerID that indicates that the currently viewed player shouldn't change
		/// </summary>
		public const byte SameViewedPlayer = 255;

		/// <summary>
		/// Camera ID
		/// </summary>
		public readonly byte CameraID;

		/// <summary>
		/// The position relative to <see cref="InShiftUFollow"/> or absolute to world origin
		/// </summary>
        public Vector Position = new Vector(0,0,0);

		/// <summary>
		/// <para>The field of vision (FOV) in degrees</para>
		/// <para>What you would see in the OptionsScreen/Graphics as Field of Vision (+ off by default)</para>
		/// </summary>
		public float FieldOfVision = 65f;
		/// <summary>
		/// The heading in radians to use when <see cref="OverridingView"/> is true
		/// </summary>
		public float Heading = 0;
		/// <summary>
		/// The pitch in radians to use when <see cref="OverridingView"/> is true
		/// </summary>
		public float Pitch = 0;
		/// <summary>
		/// The roll in radians to use when <see cref="OverridingView"/> is true
		/// </summary>
		public float Roll = 0;

		/// <summary>
		/// How long it will take to move to this position - instant if 0
		/// </summary>
		public TimeSpan MoveTime = TimeSpan.FromSeconds(0);

		/// <summary>
		/// <para>The player to view using shift-U 1 and 2</para>
		/// <seealso cref="NoViewedPlayer"/>
		/// <seealso cref="SameViewedPlayer"/>
		/// </summary>
		public byte ViewedPlayerID = SameViewedPlayer;
		/// <summary>
		/// The camera used to view the car when shift-U 1 and 2 is selected
		/// </summary>
		public Enums.CAM_VIEW CameraView = Enums.CAM_VIEW.OTHER_CAR;

		/// <summary>
		/// Whether into shift-U mode (y/n)
		/// </summary>
		public bool InShiftUMode = false;
		/// <summary>
		/// Whether we are in high shift-U mode (if <see cref="InShiftUMode"/> is true)
		/// </summary>
		public bool InShiftUHigh = false;
		/// <summary>
		/// Whether the camera position is relative to car or absolute
		/// </summary>
		public bool InShiftUFollow = false;
		/// <summary>
		/// Whether to use heading, pitch and roll as the camera view
		/// </summary>
		public bool OverridingView = false;

		/// <summary>
		/// Initializes new camera
		/// </summary>
		/// <param name="cameraID"></param>
        public Camera(byte cameraID)
		{
			// The camera's other fields keep the defaults declared above.
			CameraID = cameraID;
		}

		/// <summary>
		/// Initializes new camera
		/// </summary>
		/// <param name="cameraID"></param>
		/// <param name="position"></param>
		public Camera(byte cameraID, Vector position)
		{
			CameraID = cameraID;
			// Only the position is set here. InShiftUFollow stays false, so the position counts as
			// absolute unless it is changed later.
			Position = position;
		}

		/// <summary>
		/// Go to normal SHIFT-U game view
		/// </summary>
		/// <param name="viewedPlayerID">Which player to view (0-4 (there are always 5 player-IDs for shift-U, the first is white-black split and the rest are smaller arrows), or, NoViewedPlayer to view no player, or, SameViewedPlayer to preserve current player being viewed)</param>
		/// <param name="cameraView">What to view (SAME, ME, OTHER_CAR, CAR_WHEEL, FREE), SHIFT-U view 2</param>
		public void GoToNormalMode(byte viewedPlayerID, Enums.CAM_VIEW cameraView)
		{
			// Only InShiftUMode is cleared here. InShiftUHigh, InShiftUFollow and OverridingView
			// keep their current values.
			ViewedPlayerID = viewedPlayerID;
			CameraView = cameraView;
			InShiftUMode = false;
		}
		/// <summary>
		/// Sets <see cref="InShiftUMode"/> to true
		/// </summary>
		public void GoToShiftMode() { InShiftUMode = true; }

		/// <summary>
		/// Sets <see cref="OverridingView"/> to true and sets the heading, pitch and roll
		/// </summary>
		/// <param name="heading">The heading in radians, 0 is straight forward, PI/2 is right</param>
		/// <param name="pitch">The pitch in radians, 0 is straight forward, > 0 is up, < 0 is down</param>
		/// <param name="roll">The roll in radians, 0 is straight forward, PI/2 is fully clockwise</param>
		public void UseViewOverride(float heading, float pitch, float roll)
		{
			// The angles are stored before the flag is set, so the flag never applies with stale
			// angles inside this call.
			Heading = heading;
			Pitch = pitch;
			Roll = roll;

			OverridingView = true;
		}

		/// <summary>
		/// Sets <see cref="OverridingView"/> to false
		/// </summary>
		public void UseNoViewOverride()
		{
			// Heading, pitch and roll are kept, so a later UseViewOverride call replaces them. The
			// previous values are not cleared.
			OverridingView = false;
		}

		/// <summary>
		/// Sets position with <see cref="Position"/> relative to player with <see cref="InShiftUFollow"/> true
		/// </summary>
		/// <param name="relativePosition">The position relative to the car which is viewed with SHIFT-U</param>
		public void SetRelativePosition(Vector relativePosition)
		{
			// The position and the follow flag are set together so that the meaning of Position
			// matches the flag.
			Position = relativePosition;
			InShiftUFollow = true;
		}

		/// <summary>
		/// Sets position with <see cref="Position"/> absolute to world origin with <see cref="InShiftUFollow"/> false
		/// </summary>
		/// <param name="absolutePosition">The position relative to the world origin</param>
		public void SetAbsolutePosition(Vector absolutePosition)
		{
			Position = absolutePosition;
			InShiftUFollow = false;
		}
    }

	/// <summary>
	/// A 3D vector of Singles
	/// </summary>
	public struct Vector
	{
		/// <summary>
		/// X value
		/// </summary>
		public readonly float X;

		/// <summary>
		/// Y value
		/// </summary>
		public readonly float Y;

		/// <summary>
		/// Z value
		/// </summary>
		public readonly float Z;

		/// <summary>
		/// Converts int values (Usually 16 fixed points values received directly from the net) to a LFS-Vector.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public Vector(int x, int y, int z)
		{
			// The input is 16.16 fixed point, so dividing by 65536 gives the float value. For
			// example, 98304 becomes 1.5 and -65536 becomes -1.
			X = (float)x / 65536;
			Y = (float)y / 65536;
			Z = (float)z / 65536;
		}

		/// <summary>
		/// Creates the new vector with given X, Y and Z values.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public Vector(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
