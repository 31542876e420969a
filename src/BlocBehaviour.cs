/*
 * Holds a bloc's joint flags for its four sides and rotates them clockwise in 90-degree steps.
 */
using System.Collections.Generic;
using UnityEngine;


public class BlocBehaviour : MonoBehaviour
{
    public bool m_jointUp;
    public bool m_jointDown;
    public bool m_jointLeft;
    public bool m_jointRight;



    List<int> m_directions = new List<int>();

    protected virtual void Start() { }



    /// <summary>
    /// Maps each set flag to an angle (up 0, right 90, down 180, left 270), clears all flags, adds
    /// rotation with one wrap past 360, then sets the flag for each result; e.g. up and left turned
    /// by 90 become right and up. A sum that lands on none of the four angles sets no flag.
    /// </summary>
    public void Turn(int rotation)
    {
        m_directions.Clear();
        if(m_jointUp)
            m_directions.Add(0);
        if (m_jointRight)
            m_directions.Add(90);
        if (m_jointDown)
            m_directions.Add(180);
        if (m_jointLeft)
            m_directions.Add(270);

        m_jointUp = false;
        m_jointRight = false;
        m_jointDown = false;
        m_jointLeft = false;

        for (int i = 0; i < m_directions.Count; i++)
        {
            m_directions[i] += rotation;
            if(m_directions[i] >= 360) 
                m_directions[i] -= 360;

            if(m_directions[i] == 0)
                m_jointUp = true;
            if (m_directions[i] == 90)
                m_jointRight = true;
            if (m_directions[i] == 180)
                m_jointDown = true;
            if (m_directions[i] == 270)
                m_jointLeft = true;
        }
    }

}
