/*
 * Holds an integer index together with one Unity GameObject.
 */
using UnityEngine;

public class CListViewItem
{
	public int m_Index;
	public GameObject m_GameObject;
}
