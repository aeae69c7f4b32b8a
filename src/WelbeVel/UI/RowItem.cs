/*
 * Builds scroll-list rows by cloning a RowItem template into a ScrollRect's content, stacking them
 * top to bottom at the template's height and sizing the content to fit. CreateRows makes a fixed
 * batch. CreateRowsIfNotExist grows a caller-owned list on demand and reuses rows it already
 * holds. Both place each row through CreateRow, and optional background colors repeat across the
 * rows in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public static class RowHelper {

        public static List<T> CreateRows<T>(T rowObject, int totalRows, ScrollRect scrollRect, Color[] rowBackGroundColors = null, bool setActive = true) where T : RowItem
        {
            var uiRows = new List<T>();
            float offset = rowObject.GetComponent<RectTransform>().rect.height;

            // Content height becomes row height times row count, e.g. 40 × 5 = 200, and the width
            // delta is set to 0.
            scrollRect.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, offset * totalRows);
            for (int i = 0; i < totalRows; i++)
            {
                T instRow = CreateRow(rowObject, offset, i, scrollRect, rowBackGroundColors);
                instRow.gameObject.SetActive(setActive);
                uiRows.Add(instRow);
            }
            return uiRows;
        }

        public static T CreateRowsIfNotExist<T>(T rowObject, ref List<T> rowlist, int index, ScrollRect scrollRect, Color[] rowBackGroundColors = null) where T : RowItem
        {
            if (rowlist == null)
                rowlist = new List<T>();
            // An existing row is reactivated and returned without resizing the content. Otherwise
            // every missing row up to index is created, e.g. count 2 and index 4 adds rows 2, 3
            // and 4.
            if (index < rowlist.Count)
            {
                rowlist[index].gameObject.SetActive(true);
                return rowlist[index];
            }
            float offset = rowObject.GetComponent<RectTransform>().rect.height;
            scrollRect.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, offset*(index+1));
            for (int i = rowlist.Count; i < index + 1; i++)
            {
                T instRow = CreateRow(rowObject, offset, i, scrollRect, rowBackGroundColors);
                rowlist.Add(instRow);
            }
            return rowlist[index];
        }

        public static T CreateRow<T>(T rowObject, float offset, int index, ScrollRect scrollRect, Color[] rowBackGroundColors)  where T : RowItem
        {
            T instRow = GameObject.Instantiate(rowObject) as T;
            instRow.transform.SetParent(scrollRect.content);
            // Each row's centre sits half a row below its top edge: height 40 at index 2 gives y =
            // -80 - 20 = -100.
            instRow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -offset * index - offset/2);
            instRow.transform.localScale = Vector3.one;

            // Colors cycle by index, e.g. with three colors row 4 gets color 1.
            if (instRow.BackGround != null && rowBackGroundColors != null && rowBackGroundColors.Length > 0)
                instRow.BackGround.color = rowBackGroundColors[index % rowBackGroundColors.Length];

            return instRow;
        }

        public static void SetRowsActive<T>(List<T> rowlist, bool value) where T : RowItem
        {
            if (rowlist == null)
                return;
            foreach (T row in rowlist)
            {
                if (row == null)
                    continue;
                row.gameObject.SetActive(value);
            }
        }
    }

    public class RowItem : MonoBehaviour
    {
        public Image BackGround;
    }

}
