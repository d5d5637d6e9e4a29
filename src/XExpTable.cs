/*
 * Builds a level-to-experience lookup from an XML text asset under Resources, reading the num and
 * exp attributes of every element. GetExp answers -1 for any level that is not in the table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using UnityEngine;

public class XExpTable
{
    private Dictionary<int, int> _m_expTable = new Dictionary<int, int>();

    public void LoadFile(string path)
    {
        TextAsset file = UnityEngine.Resources.Load(path) as TextAsset;
        XmlReader reader = XmlReader.Create(new StringReader(file.text));
        while (reader.Read())
        {
            XmlNodeType nType = reader.NodeType;
	        if (nType != XmlNodeType.Element)
	        {
	            continue;
	        }
	        
	        // These are reset for each element, so an element without num (level 0) is skipped and
	        // one without exp maps to 0.
	        int levelTemp = 0;
	        int expTemp = 0;
	        while (reader.MoveToNextAttribute())
	        {
	            if (reader.Name == "num")
	            {
	                // Convert.ToInt32 throws on text that is not numeric.
	                levelTemp = Convert.ToInt32(reader.Value);
	            }
	            else if (reader.Name == "exp")
	            {
	                expTemp = Convert.ToInt32(reader.Value);
	            }
	        }

            if (levelTemp != 0)
            {
                // Add throws if two elements share the same num.
                _m_expTable.Add(levelTemp, expTemp);
            }
        }
    }

    public int GetExp(int level)
    {
        int exp = 0;
        if (_m_expTable.TryGetValue(level, out exp))
        {
            return exp;
        }

        return -1;
    }
}
