/*
 * Generic holder that pairs a name with an object, both set once in the constructor, plus an
 * internal m_used flag that any code in the same assembly can read and write.
 */
using UnityEngine;

public class XShell<T>
{
    internal bool     m_used = false;
    private string  m_name = string.Empty;
    private T       m_obj = default(T);

    public XShell( string name, T obj )
    {
        m_name = name;
        m_obj = obj;
    }

    public string name
    {
        get
        {
            return m_name;
        }
    }

    public T obj
    {
        get
        {
            return m_obj;
        }
    }
}
