/*
 * A dictionary that Unity can serialize. Before serialization it copies its pairs into two
 * parallel lists, and after deserialization it rebuilds itself from those lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// json書き出し用の辞書型
/// </summary>
/// <typeparam name="TKey">キーの方</typeparam>
/// <typeparam name="TValue">値の型</typeparam>
[System.Serializable]
public class JsonDictionary<TKey, TValue> :
    Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    //Dictionaryの中身
    [SerializeField]
    private List<TKey> JsonKeys = new List<TKey>();
    [SerializeField]
    private List<TValue> JsonValues = new List<TValue>();


    //シリアライズ前処理（ファイルに保存される前）
    public void OnBeforeSerialize()
    {
        JsonKeys.Clear();
        JsonValues.Clear();

        foreach (KeyValuePair<TKey, TValue> kvp in this)
        {
            JsonKeys.Add(kvp.Key);
            JsonValues.Add(kvp.Value);
        }
    }

    //シリアライズ後処理（ファイルがロードされた後）
    public void OnAfterDeserialize()
    {
        this.Clear();

        //もしKetsとValuesの数が合わなかったらイヤなので、
        //少ない方に合わせることにします。
        int count = Math.Min(JsonKeys.Count, JsonValues.Count);

        for (int i = 0; i < count; ++i)
        {
            // Indexer assignment lets a repeated key overwrite the earlier one: keys [a, b, a]
            // with values [1, 2, 3] give a=3 and b=2, and pairs past the end of the shorter list
            // are dropped.
            this[JsonKeys[i]] = JsonValues[i];
        }
    }
}
