/*
 * Keeps the config as a string-to-string table and converts entries on request. load reads the XML
 * source under Application.dataPath, and MakeSerializeFile writes the table with BinaryFormatter
 * to Resources/Data/config.bytes. DeserializeLoaderFile reads that table back through
 * Resources.Load, which is the path Config.LoadConfig uses. The typed getters look up a key and
 * convert it, logging and returning a fallback when the key is missing or malformed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class ConfigLoader
{ 
    /// <summary>
    /// Null until load or DeserializeLoaderFile runs. Every getter checks it first and returns its
    /// fallback without logging.
    /// </summary>
    private Dictionary<string, string> _memberInfoList = null;

    public int GetIntValue(string fieldName)
    {
        if (_memberInfoList == null)
        {
            return 0;
        }

        if( fieldName == null)
        {
            return 0;
        }

        string stringValue = null;
        if(!_memberInfoList.TryGetValue(fieldName, out stringValue))
        {
            Debug.LogError(string.Format("Config 에서 {0} 필드를 읽을수 없음.", fieldName));;
            return 0;
        }

        int intValue = 0;
        // Uses default integer rules, so 1,000 fails and yields 0 after the log, while surrounding
        // spaces are accepted.
        if (!int.TryParse(stringValue, out intValue))
        {
            Debug.LogError(string.Format("Config {0} 필드가 Int 형식이 아님.", fieldName));
            return 0;
        }
        
        return intValue;
    }

    public int[] GetIntArray(string fieldName)
    {
        if (_memberInfoList == null)
        {
            return null;
        }

        if (fieldName == null)
        {
            return null;
        }

        string stringValue = null;
        if (!_memberInfoList.TryGetValue(fieldName, out stringValue))
        {
            Debug.LogError(string.Format("Config 에서 {0} 필드를 읽을수 없음.", fieldName)); ;
            return null;
        }

        // Splits on commas without trimming. "3, 5,7" gives {3, 5, 7} because int.Parse accepts
        // surrounding whitespace, but a non-integer element throws instead of being logged.
        var stringValues = stringValue.Split(',');
        int[] values = new int[stringValues.Length];
        for(int i=0; i< stringValues.Length; ++i)
        {
            values[i] = int.Parse(stringValues[i]);
        }

        return values;
    }

    public float GetFloatValue(string fieldName)
    {
        if (_memberInfoList == null)
        {
            return 0.0f;
        }

        if (fieldName == null)
        {
            return 0.0f;
        }

        string stringValue = null;
        if (!_memberInfoList.TryGetValue(fieldName, out stringValue))
        {
            Debug.LogError(string.Format("Config 에서 {0} 필드를 읽을수 없음.", fieldName)); ;
            return 0.0f;
        }

        float floatValue = 0.0f;
        // The invariant culture makes the dot the decimal mark on any device locale.
        // AllowThousands also admits commas as group separators, so 1,250.5 reads as 1250.5.
        if (!float.TryParse(stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
        {
            Debug.LogError(string.Format("Config {0} 필드가 float 형식이 아님.", fieldName));
            return 0.0f;
        }

        return floatValue;
    }

    public string GetStringValue(string fieldName)
    {
        if (_memberInfoList == null)
        {
            return string.Empty;
        }

        if (fieldName == null)
        {
            return string.Empty;
        }

        string stringValue = null;
        if (!_memberInfoList.TryGetValue(fieldName, out stringValue))
        {
            Debug.LogError(string.Format("Config 에서 {0} 필드를 읽을수 없음.", fieldName));;
            return string.Empty;
        }

        // A missing key gives an empty string rather than null, unlike GetIntArray.
        return stringValue;
    }

    bool load()
    {
        // A new table each call, so keys from an earlier load do not survive.
        _memberInfoList = new Dictionary<string, string>();

        string filePath = string.Format("{0}/Datatable/Config/config.xml", Application.dataPath);

        XmlReaderSettings settings = new XmlReaderSettings();
        // DTD declarations are skipped and, with no resolver, no external resources are fetched
        // while reading.
        settings.DtdProcessing = DtdProcessing.Ignore;
        settings.XmlResolver = null;

        using (XmlReader reader = XmlReader.Create(filePath, settings))
        {
            if (reader == null)
            {
                Debug.LogError("Invalid Config Path");
                return false;
            }

            while (reader.Read())
            {
                // Only elements named config count. A closing config tag also matches here, but it
                // has no attributes, so the null checks below skip it.
                if (reader.Name != "config")
                    continue;

                string memberInfoName = reader.GetAttribute("name");
                string memberInfoValue = reader.GetAttribute("value");

                if( (memberInfoName != null) && (memberInfoValue != null))
                {
                    // Checks for a duplicate name before Add, which would throw on it. Loading
                    // then stops with the table holding only the entries read so far.
                    if(_memberInfoList.ContainsKey(memberInfoName))
                    {
                        Debug.LogError(string.Format("Duplicate Config Field:{0}", memberInfoName));
                        return false;
                    }

                    _memberInfoList.Add(memberInfoName, memberInfoValue);
                }
            }
        }

        return true;
    }

    public bool MakeSerializeFile()
    {
        if(!load())
        {
            Debug.LogError("Load Config File Fail");
            return false;
        }

        if(_memberInfoList == null)
        {
            return false;
        }

        string filePath = string.Format("{0}/Resources/Data/config.bytes", Application.dataPath);
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
        {
            using (StreamWriter writeFile = new StreamWriter(fileStream, new UTF8Encoding(false)))
            {
                BinaryFormatter binary = new BinaryFormatter();
                binary.Serialize(writeFile.BaseStream, _memberInfoList);
                writeFile.Close();
            }
        }

        return true;
    }

    public void DeserializeLoaderFile()
    {
        string filePath = string.Format("Data/config");
        // Resources paths omit the extension, so the config.bytes written above loads here as a
        // TextAsset.
        TextAsset data = Resources.Load(filePath) as TextAsset;

        using (MemoryStream fileStream = new MemoryStream(data.bytes))
        {
            BinaryFormatter binary = new BinaryFormatter();
            // The as cast yields null if the payload is not a Dictionary<string, string>, which
            // leaves every getter returning its fallback.
            _memberInfoList = binary.Deserialize(fileStream) as Dictionary<string, string>;
            fileStream.Close();
        }
    }

}
