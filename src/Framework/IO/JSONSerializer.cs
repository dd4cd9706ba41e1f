/*
 * Turns objects that write or read their own JSON tree into text and files. The two file methods
 * turn any exception, from file access, parsing or the object, into Failed.
 */
using System;
using System.IO;
using UnityEngine;

namespace Framework.IO
{
    /// <summary>
    /// Reads and writes IJSONSerializer objects as JSON text; file names are under Application.persistentDataPath.
    /// </summary>
    public static class JSONSerializer
    {
        public static JSONSerializerResult LoadJSONObjectFromFile(string file, IJSONSerializer obj)
        {
            JSONSerializerResult result;
            try
            {
                // When nothing throws, the result is whatever the object reports.
                obj.ONJSONDeserialize(JSON.Parse(File.ReadAllText(Application.persistentDataPath + "/" + file)), out result);
            }
            catch (Exception)
            {
                result = JSONSerializerResult.Failed;
            }
            return result;
        }

        public static JSONSerializerResult SaveJSONObjectToFile(string file, IJSONSerializer obj)
        {
            try
            {
                // StreamWriter creates or overwrites the file, and the using block closes it even
                // when the write fails.
                using (StreamWriter w = new StreamWriter(Application.persistentDataPath + "/" + file))
                {
                    return SaveJSONObject(w, obj);
                }
            }
            catch (Exception)
            {
                return JSONSerializerResult.Failed;
            }
        }

        public static JSONSerializerResult SaveJSONObject(StreamWriter w, IJSONSerializer obj)
        {
            JSONSerializerResult result;
            JSONClass json = new JSONClass();
            // The JSON text is written even when the object reports Failed.
            obj.OnJSONSerialize(json, out result);
            w.Write(json.ToString());
            return result;
        }
    }
}
