/*
 * An on-screen virtual joystick. Press starts tracking the finger, Update converts the finger
 * position into a world-space offset from Center each frame, moves the knob and fills Dir, and
 * Release puts everything back to rest. Other code reads the result through GetJoyStickVector,
 * which stays zero until the finger has moved far enough.
 */
using UnityEngine;

public class JoyStick : MonoBehaviour
{
    public GameObject m_pJoyStick;
    public Camera m_pNguiCamera;

    Transform Stick;
    Vector2 Axis;
    Vector2 Dir;
    /// <summary>
    /// Distance in world units the finger must travel from Center before Dir starts following Axis.
    /// </summary>
    float moveDistance = 0.02f;
    /// <summary>
    /// Largest distance the knob child is moved away from Center.
    /// </summary>
    float PanelPad;
    bool m_isPress;
    Vector2 Center;
    bool m_isMoveStart;

    void Start()
    {
        // The first child of the joystick object is the knob that moves; the parent is what gets
        // repositioned.
        Stick = m_pJoyStick.transform.GetChild(0);

        PanelPad = 0.02f;
        Center = Stick.position;
        m_isPress = false;
        m_isMoveStart = false;
    }

    void Update()
    {
        // --- Stick        
        if (m_isPress)
        {
            Vector2 fingerPos = Vector2.zero;
            if (Input.touches.Length != 0)
            {
                fingerPos = Input.mousePosition;
            }
            // A zero position means no touches this frame, and that counts as lifting the finger.
            if (fingerPos != Vector2.zero)
            {
                fingerPos = m_pNguiCamera.ScreenToWorldPoint(fingerPos);
                float distance = Vector2.Distance(fingerPos, Center);
                Axis = fingerPos - Center;
                
                // Scales the axis length from distance. For example, distance 0.015 gives 0.015 /
                // 0.075 * 2 = 0.4, and distance 0.05 gives 1.33, which is clamped to 1. Any
                // nonzero pull yields at least 0.1.
                float temp = Mathf.Clamp(distance / 0.075f * 2.0f, 0.1f, 1.0f);
                Axis = Axis.normalized * temp;
                // Because Axis is at most length 1, the knob never moves more than PanelPad (0.02)
                // from Center.
                if (distance > PanelPad)
                {
                    Stick.position = Center + Axis * PanelPad;
                }
                else
                {
                    Stick.position = Center + Axis * distance;
                }
                if(distance > moveDistance)
                {
                    // This latches until the next Press, so moving back inside moveDistance keeps
                    // Dir live.
                    m_isMoveStart = true;
                }

                if (m_isMoveStart)
                {
                    Move(Axis);
                }                                
                else
                {                   
                    Dir = Vector2.zero; 
                }                    
            }
            else
            {
                Release();
            }
        }
    }

    /// <summary>
    /// The parameter is ignored; Dir is copied from the Axis field.
    /// </summary>
    void Move(Vector2 fingerPos)
    {
        Dir = Axis;
    }
    
    public void Press()
    {
        // Recenters the joystick under the finger when the stored value is nonzero, with 1 as the
        // default.
        if(PlayerPrefs.GetInt("FixJoyStick", 1) != 0)
        {
            Vector2 fingerPos = Input.mousePosition;
            fingerPos = m_pNguiCamera.ScreenToWorldPoint(fingerPos);

            SetCenter(fingerPos);
        }
        
        m_isPress = true;
        m_isMoveStart = false;
    }

    public void SetCenter(Vector2 center)
    {
        m_pJoyStick.transform.position = center;
        // Center is read back from the knob after its parent moves, so it follows the parent.
        Center = Stick.position;
    }

    public void Release()
    {
        m_isPress = false;
        Stick.position = Center;
        Dir = Vector2.zero;
        Axis = Vector2.zero;
        // Returns the parent to its rest spot, then recaches Center from the knob there.
        m_pJoyStick.transform.localPosition = new Vector3(0.0f, -50.0f, 0.0f);
        Center = Stick.position;
    }

    public Vector2 GetJoyStickVector()
    {
        return Dir;
    }
}
