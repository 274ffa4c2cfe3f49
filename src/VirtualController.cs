/*
 * Turns the engine's named input buttons and stick axes into per-frame snapshots, so callers can
 * ask whether a button or stick was just pressed, is held or was just released. Update moves the
 * current snapshot into the previous one and reads input again. Every query compares or reads
 * these two snapshots, so its answer holds until the next Update. Buttons are stored as bits in
 * one ulong and sticks as Vector2 values, and static helpers map a stick vector to a four- or
 * eight-way Direction by its angle. Awake keeps a single instance, reached through Get, alive
 * across scene loads.
 */
using UnityEngine;

public class VirtualController : MonoBehaviour {

	/// <summary>
	/// In game buttons so that we have a list of all buttons
	/// </summary>
	public enum Button {
		/// <summary>
		/// Each button is its own bit, so several can be held at once in one mask; the highest, bit
		/// 19, fits easily in the ulong.
		/// </summary>
		None = 0,
		Left =			1 << 0,
		Right =			1 << 1,
		Up =			1 << 2,
		Down =			1 << 3,
		Circle =		1 << 4,
		Cross =			1 << 5,
		Triangle = 		1 << 6,
		Square = 		1 << 7,
		L1 = 			1 << 8,
		R1 = 			1 << 9,
		L2 = 			1 << 10,
		R2 = 			1 << 11,
		Start = 		1 << 12,
		Select = 		1 << 13,
		L3 = 			1 << 14,
		R3 = 			1 << 15,
		LJoystickLeft = 1 << 16,
		LJoystickRight =1 << 17,
		LJoystickUp = 	1 << 18,
		LJoystickDown =	1 << 19
	};
    /// <summary>
    /// UP, RIGHT, DOWN and LEFT take bits 0 to 3, and each diagonal is the OR of its two
    /// neighbours, so UP_RIGHT is 1 | 2 = 3 and UP_LEFT is 1 | 8 = 9.
    /// </summary>
    public enum Direction
    {
        NONE = 0, 
        UP = 1 << 0,
        UP_RIGHT = 1 << 0 | 1 << 1,
        RIGHT = 1 << 1,
        DOWN_RIGHT = 1 << 2 | 1 << 1,
        DOWN = 1 << 2,
        DOWN_LEFT = 1 << 2 | 1 << 3,
        LEFT = 1 << 3,
        UP_LEFT = 1 << 0 | 1 << 3
    };

	// ================================================ VARS =================================

    private Vector2 m_lastLeftStick;
    private Vector2 m_currLeftStick;

    private Vector2 m_lastRightStick;
    private Vector2 m_currRightStick;

    private ulong m_curr;
    private ulong m_last;

    private bool m_getNewJoystick = true;

	private static VirtualController m_instance = null;
    public static VirtualController Get()
    {
        return m_instance;
    }
    
	/// <summary>
	/// DontDestroyOnLoad runs before the check; a second instance destroys only its own component,
	/// so m_instance stays the first one.
	/// </summary>
	public void Awake () {
        DontDestroyOnLoad(gameObject);
		//Singleton
		if(m_instance) {
			if(m_instance != this){
				Destroy(this);
				return;
			}
		}
		else {
			m_instance = this;
		}
	}

    /// <summary>
    /// Compared with squared stick length, so the dead zone radius is about 0.61: (0.5, 0.3) gives
    /// 0.34 and stays inside, while (0.5, 0.4) gives 0.41 and counts.
    /// </summary>
    static float s_deadZoneSq = 0.37f;
    static float s_deadZoneAxis = Mathf.Cos(Mathf.PI / 4.0f) * s_deadZoneSq;

    static Vector2 s_upVec = new Vector2(0.0f, 1.0f);
    static Vector2 s_upRightVec = new Vector2(0.7071f, 0.7071f);
    static Vector2 s_rightVec = new Vector2(1.0f, 0.0f);
    static Vector2 s_downRightVec = new Vector2(0.7071f, -0.7071f);
    static Vector2 s_downVec = new Vector2(0.0f, -1.0f);
    static Vector2 s_downLeftVec = new Vector2(-0.7071f, -0.7071f);
    static Vector2 s_leftVec = new Vector2(-1.0f, 0.0f);
    static Vector2 s_upLeftVec = new Vector2(-0.7071f, 0.7071f);

    public void Start()
    {
        m_lastLeftStick = Vector2.zero;
		m_currLeftStick = Vector2.zero;
        m_lastRightStick = Vector2.zero;
        m_currRightStick  = Vector2.zero;

        m_curr = 0;
        m_last = 0;
    }

	/// <summary>
	/// Current state becomes previous here and is read again. Pressed and Released therefore report
	/// a change only until the next Update copies the state again.
	/// </summary>
	public void Update () {
        m_lastLeftStick = m_currLeftStick;
        m_lastRightStick = m_currRightStick;

        m_last = m_curr;

        // The engine's input fills the current state: one input button per Button name, the
        // sticks from the input axes.
        m_curr = 0;
        // Needs an input button named exactly as each member, such as Left, Cross or L1, in the
        // engine's input settings.
        foreach (Button button in System.Enum.GetValues(typeof(Button)))
        {
            if (button != Button.None && Input.GetButton(button.ToString()))
            {
                m_curr |= (ulong)button;
            }
        }
        m_currLeftStick = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        m_currRightStick = new Vector2(Input.GetAxis("RightHorizontal"), Input.GetAxis("RightVertical"));
	}

    /// <summary>
    /// True only on the frame the stick leaves the dead zone: last (0.3, 0.3) gives 0.18, below
    /// 0.37, and current (0.6, 0.2) gives 0.40, so it fires once and then IsLeftStickHeld takes
    /// over.
    /// </summary>
    public bool IsLeftStickPressed()
    {
        return m_lastLeftStick.sqrMagnitude < s_deadZoneSq &&
               m_currLeftStick.sqrMagnitude >= s_deadZoneSq;
    }

    public bool IsRightStickPressed()
    {
        return m_lastRightStick.sqrMagnitude < s_deadZoneSq &&
               m_currRightStick.sqrMagnitude >= s_deadZoneSq;
    }

    public bool IsLeftStickHeld()
    {
        return m_currLeftStick.sqrMagnitude >= s_deadZoneSq;
    }

    public bool IsRightStickHeld()
    {
        return m_currRightStick.sqrMagnitude >= s_deadZoneSq;
    }

    public Vector2 GetLeftStick()
    {
        return m_currLeftStick;
    }

    public Vector2 GetRightStick()
    {
        return m_currRightStick;
    }

    /// <summary>
    /// Edge test on the mask: all its bits clear in m_last and at least one set in m_curr, so
    /// several buttons ORed together fire only if none was held before.
    /// </summary>
    public bool GetButtonPressed(Button button)
    {
        return (m_last & (ulong)button) == 0 && 
               (m_curr & (ulong)button) != 0;
    }

    public bool GetButtonHeld(Button button)
    {
        return (m_curr & (ulong)button) != 0;
    }
    /// <summary>
    /// True if any bit of the mask was set in m_last and none is set in m_curr.
    /// </summary>
    public bool GetButtonReleased(Button button)
    {
        return (m_last & (ulong)button) != 0 &&
               (m_curr & (ulong)button) == 0;
    }

    public bool IsDPadPressed()
    {
        return GetButtonPressed(Button.Left) || 
               GetButtonPressed(Button.Right) || 
               GetButtonPressed(Button.Up) || 
               GetButtonPressed(Button.Down);
    }

    public bool IsDPadHeld()
    {
        return GetButtonHeld(Button.Left) ||
               GetButtonHeld(Button.Right) ||
               GetButtonHeld(Button.Up) ||
               GetButtonHeld(Button.Down);
    }

    /// <summary>
    /// Left outranks Right and Up outranks Down, so holding Left and Right gives (-1, 0). Diagonals
    /// come out as unit-length vectors such as (-0.7071, 0.7071) for Left plus Up, and nothing held
    /// gives (0, 0).
    /// </summary>
    public Vector2 GetVecFromDPad()
    {
        Vector2 vec = new Vector2();
        vec.x = 0.0f;
        vec.y = 0.0f;
        if (GetButtonHeld(Button.Left))
        {
            if (GetButtonHeld(Button.Up))
            {
                vec.x = -0.7071f;
                vec.y = 0.7071f;
            }
            else if (GetButtonHeld(Button.Down))
            {
                vec.x = -0.7071f;
                vec.y = -0.7071f;
            }
            else
            {
                vec.x = -1.0f;
                vec.y = 0.0f;
            }
        }

        else if (GetButtonHeld(Button.Right))
        {
            if (GetButtonHeld(Button.Up))
            {
                vec.x = 0.7071f;
                vec.y = 0.7071f;
            }
            else if (GetButtonHeld(Button.Down))
            {
                vec.x = 0.7071f;
                vec.y = -0.7071f;
            }
            else
            {
                vec.x = 1.0f;
                vec.y = 0.0f;
            }
        }

        else if (GetButtonHeld(Button.Up))
        {
            vec.x = 0.0f;
            vec.y = 1.0f;
        }

        else if (GetButtonHeld(Button.Down))
        {
            vec.x = 0.0f;
            vec.y = -1.0f;
        }
        
        return vec;
    }

	/// <summary>
	/// Four-way only: the first held button in the order Left, Right, Up, Down wins, so Left plus
	/// Up returns LEFT and no diagonal is returned.
	/// </summary>
	public Direction GetDirectionFromDPad()
    {
        if (GetButtonHeld(Button.Left))        return Direction.LEFT;
		if (GetButtonHeld(Button.Right))       return Direction.RIGHT;
		if (GetButtonHeld(Button.Up))          return Direction.UP;
		if (GetButtonHeld(Button.Down))        return Direction.DOWN;

		return Direction.NONE;
    }

    public Direction GetDirectionFromLeftStick4Way()
    {
        return StickToDirection4Way(m_currLeftStick);
    }

    public Direction GetDirectionFromRightStick4Way()
    {
        return StickToDirection4Way(m_currRightStick);
    }

    /// <summary>
    /// No dead zone is applied, so any nonzero stick counts. The normalized stick is tested against
    /// each axis in turn and accepted within 45 degrees (cos 0.7071). For example, (0.1, 0.05)
    /// normalizes to (0.894, 0.447), fails UP at 0.447 and returns RIGHT at 0.894. A zero stick
    /// normalizes to zero, so every dot product is 0 and the result is NONE.
    /// </summary>
    public static Direction StickToDirection4Way(Vector2 stick)
    {
        Vector2 norm = stick.normalized;
        float angJudge = Mathf.Cos(Mathf.PI / 4.0f);

        if (Vector2.Dot(norm, s_upVec) >= angJudge)
           return Direction.UP;

        if (Vector2.Dot(norm, s_rightVec) >= angJudge)
           return Direction.RIGHT;

        if (Vector2.Dot(norm, s_downVec) >= angJudge)
           return Direction.DOWN;

        if (Vector2.Dot(norm, s_leftVec) >= angJudge)
           return Direction.LEFT;

        return Direction.NONE;
    }

	/// <summary>
	/// Uses the same test with 22.5-degree wedges (cos 0.9239) around eight vectors. For example,
	/// (1, 0.5) normalizes to (0.894, 0.447), scores 0.948 against the up-right vector and returns
	/// UP_RIGHT, while RIGHT would score only 0.894.
	/// </summary>
	public static Direction StickToDirection8Way(Vector2 stick)
    {
        Vector2 norm = stick.normalized;
        float angJudge = Mathf.Cos(Mathf.PI / 8.0f);

        if (Vector2.Dot(norm, s_upVec) >= angJudge)
            return VirtualController.Direction.UP;
        
		if (Vector2.Dot(norm, s_upRightVec) >= angJudge)
            return VirtualController.Direction.UP_RIGHT;

		if (Vector2.Dot(norm, s_rightVec) >= angJudge)
            return VirtualController.Direction.RIGHT;

		if (Vector2.Dot(norm, s_downRightVec) >= angJudge)
            return VirtualController.Direction.DOWN_RIGHT;

		if (Vector2.Dot(norm, s_downVec) >= angJudge)
            return VirtualController.Direction.DOWN;

		if (Vector2.Dot(norm, s_downLeftVec) >= angJudge)
            return VirtualController.Direction.DOWN_LEFT;

		if (Vector2.Dot(norm, s_leftVec) >= angJudge)
            return VirtualController.Direction.LEFT;

		if (Vector2.Dot(norm, s_upLeftVec) >= angJudge)
            return VirtualController.Direction.UP_LEFT;

        return Direction.NONE;
    }

    /// <summary>
    /// Only raises the flag, which ShouldGetNewJoyStick reads; the flag also starts out true.
    /// </summary>
    public void GetNewJoyStick()
    {
        m_getNewJoystick = true;
    }

    public bool ShouldGetNewJoyStick()
    {
        return m_getNewJoystick;
    }
}
