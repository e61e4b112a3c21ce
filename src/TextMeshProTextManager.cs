/*
 * Pools TextMeshProText objects. AllocText reuses a released text when it can and creates a new
 * one otherwise, ReleaseText deactivates a text and moves it back to the free list, and Dispose
 * disposes every pooled text in both lists.
 */
using DalraDor.Text;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// TextMeshProText管理
    /// </summary>
    public class TextMeshProTextManager
    {
        /// <summary>
        /// Counts every text created by AllocText; it is never decreased.
        /// </summary>
        private int TextCount = 0;

        //使用中テキストのリスト
        LinkedList<TextMeshProText> UsedTexts = new LinkedList<TextMeshProText>();

        //未使用テキストのリスト
        LinkedList<TextMeshProText> FreeTexts = new LinkedList<TextMeshProText>();

        /// <summary>
        /// テキストを確保
        /// </summary>
        public TextMeshProText AllocText()
        {
            TextMeshProText txt = null;
            if (FreeTexts.Count > 0)
            {
                // The most recently released text is reused first, since ReleaseText adds to the
                // front.
                txt = FreeTexts.First.Value;
                FreeTexts.RemoveFirst();
                txt.SetActive(true);
            }
            else
            {
                txt = new TextMeshProText();
                ++TextCount;
            }
            UsedTexts.AddFirst(txt);
            return txt;
        }

        /// <summary>
        /// テキストを解放
        /// </summary>
        public bool ReleaseText(TextMeshProText text)
        {
            // Deactivation happens even when the text is not in the used list and false is
            // returned.
            text.SetActive(false);
            // LinkedList.Find is a linear search from the head.
            LinkedListNode<TextMeshProText> node = UsedTexts.Find(text);
            if (node == null)
            {
                return false;
            }
            UsedTexts.Remove(node);
            FreeTexts.AddFirst(text);
            return true;
        }

        /// <summary>
        /// テキストを破棄
        /// </summary>
        public void FreeText(TextMeshProText text)
        {
            // Only disposes the text; it stays in whichever list holds it.
            text.Dispose();
        }

        public void Dispose()
        {
            foreach (TextMeshProText t in UsedTexts)
            {
                FreeText(t);
            }
            UsedTexts.Clear();

            foreach (TextMeshProText t in FreeTexts)
            {
                FreeText(t);
            }
            FreeTexts.Clear();
        }
    }
}
