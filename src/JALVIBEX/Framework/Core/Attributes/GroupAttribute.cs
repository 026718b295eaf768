/*
 * The three constructors chain from fewest arguments to most, each setting its own fields after
 * the shorter one has run; a group given no order gets int.MaxValue for both order and sub-order,
 * and one given no colour stays white (1, 1, 1).
 */
using System;

// Groups a component under a name, an order and a colour in the inspector.
[AttributeUsage(AttributeTargets.Class)]
public class GroupAttribute : Attribute
{
    public string   m_Name;
    public int      m_Order;
    public int      m_SubOrder;
    public float    m_R = 1f;
    public float    m_G = 1f;
    public float    m_B = 1f;

    public GroupAttribute(string i_Name)
    {
        m_Name = i_Name;
        m_Order = int.MaxValue;
        m_SubOrder = int.MaxValue;
    }

    public GroupAttribute(string i_Name, float i_R, float i_G, float i_B) : this(i_Name)
    {
        m_R = i_R;
        m_G = i_G;
        m_B = i_B;
    }

    public GroupAttribute(string i_Name, int i_Order, int i_SubOrder, float i_R, float i_G, float i_B) : this(i_Name, i_R, i_G, i_B)
    {
        m_Order = i_Order;
        m_SubOrder = i_SubOrder;
    }
}
