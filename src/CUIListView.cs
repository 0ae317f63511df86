using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of rows under a scroll view. The owner sets the scroll view (m_scItemList), the row
/// template (m_pfItem) and the two callbacks; Init makes one clone of the template per row
/// (OnGetItemCount) and fills each through OnUpdateItem(index, row). Refresh fits the rows to the
/// current count and fills them again. Focus moves the scroll bar to a row.
/// </summary>
public class CUIListView
{
    public GameObject m_scItemList;

    public GameObject m_pfItem;

    public UIScrollBar m_Scrollbar;

    public Action<int, GameObject> OnUpdateItem;

    public Func<int> OnGetItemCount;

    LinkedList<CListViewItem> m_ItemList = new LinkedList<CListViewItem>();

    /// <summary>
    /// Drops any rows made before and builds the list again.
    /// </summary>
    public void Init()
    {
        while (m_ItemList.Count > 0)
        {
            RemoveLastItem();
        }
        Refresh();
    }

    public void Refresh()
    {
        int count = OnGetItemCount != null ? OnGetItemCount() : 0;

        while (m_ItemList.Count > count)
        {
            RemoveLastItem();
        }

        while (m_ItemList.Count < count)
        {
            CListViewItem item = new CListViewItem();
            item.m_Index = m_ItemList.Count;
            item.m_GameObject = NGUITools.AddChild(m_scItemList, m_pfItem);
            item.m_GameObject.name = string.Format("{0}_{1}", m_pfItem.name, item.m_Index);
            item.m_GameObject.SetActive(true);
            m_ItemList.AddLast(item);
        }

        if (OnUpdateItem != null)
        {
            for (LinkedListNode<CListViewItem> node = m_ItemList.First; node != null; node = node.Next)
            {
                OnUpdateItem(node.Value.m_Index, node.Value.m_GameObject);
            }
        }
    }

    void RemoveLastItem()
    {
        if (m_ItemList.Last.Value.m_GameObject != null)
        {
            UnityEngine.Object.Destroy(m_ItemList.Last.Value.m_GameObject);
        }
        m_ItemList.RemoveLast();
    }

    public LinkedList<CListViewItem> GetList()
    {
        return m_ItemList;
    }

    /// <summary>
    /// The row object of that index, or null.
    /// </summary>
    public GameObject GetItem(int index)
    {
        for (LinkedListNode<CListViewItem> node = m_ItemList.First; node != null; node = node.Next)
        {
            if (node.Value.m_Index == index)
            {
                return node.Value.m_GameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Scrolls so the row is in view (the scroll bar goes to its place); an index out of range is
    /// clamped.
    /// </summary>
    public void SetFocus(int index)
    {
        int count = m_ItemList.Count;
        index = Mathf.Clamp(index, 0, Mathf.Max(0, count - 1));

        if (m_Scrollbar != null)
        {
            m_Scrollbar.value = count > 1 ? (float)index / (count - 1) : 0f;
        }
    }

    /// <summary>
    /// Centres the row and then passes it to onFinish. There is no scrolling to wait for, so
    /// onFinish runs at once, with or without the tween.
    /// </summary>
    public void SetFocusOnCenter(int index, Action<GameObject> onFinish, bool isTween)
    {
        SetFocus(index);

        GameObject item = GetItem(Mathf.Clamp(index, 0, Mathf.Max(0, m_ItemList.Count - 1)));
        if (item != null && onFinish != null)
        {
            onFinish(item);
        }
    }
}
