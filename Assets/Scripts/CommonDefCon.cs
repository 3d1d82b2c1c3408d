/*
 * Base for singleton definition tables. Startup reads a text asset whose first line is a record
 * count, creates that many T instances, and passes each one, with the same reader, to the
 * subclass's Load, so records are consumed strictly in file order. The table is marked initialized
 * only after every record loads, and later Startup calls then return true without reading again.
 */
using UnityEngine;
using System.IO;

public abstract class CommonDefCon<T> where T : class, new()
{
    protected bool _bInitialized;

    public bool IsInitialized
    {
        get
        {
            return _bInitialized;
        }
    }

    protected CommonDefCon()
    {
    }

    protected T[] _con;

    /// <summary>
    /// Indexes straight into the loaded array, so it throws until Startup has succeeded, because
    /// _con is still null.
    /// </summary>
    public T this[int i]
    {
        get
        {
            return _con[i];
        }
    }

    protected bool Startup(string path)
    {
        if (!_bInitialized)
        {
            StringReader reader = AppHelper.StringReaderFromTextAsset(path);
            if (reader == null)
            {
                Debug.Log("Failed: reader = AppHelper.StringReaderFromTextAsset(" + path + ")");
                return false;
            }

            if (!AppHelper.DoesHaveMoreData(reader, "CommonDefCon<" + typeof(T).Name + ">::count"))
            {
                reader.Close();
                return false;
            }
            // The count line must be an integer, or int.Parse throws; a count of 3 makes three
            // records that are read back to back.
            int tempCount = int.Parse(reader.ReadLine());

            _con = new T[tempCount];
            if (_con == null)
            {
                Debug.Log("Failed: _con = new " + typeof(T).Name + "[" + tempCount + "]");
                reader.Close();
                return false;
            }

            for (int t = 0; t < _con.Length; ++t )
            {
                _con[t] = new T();
                if (_con[t] == null)
                {
                    Debug.Log("Failed: _con[" + t + "] = new " + typeof(T).Name + "()");
                    reader.Close();
                    return false;
                }

                if (!Load(_con[t], reader))
                {
                    reader.Close();
                    return false;
                }
            }

            reader.Close();
            // Set last, so a failed load leaves the table uninitialized and the next Startup
            // re-reads the whole asset from the start.
            _bInitialized = true;
        }

        return true;
    }

    protected abstract bool Load(T contents, TextReader reader);
}
