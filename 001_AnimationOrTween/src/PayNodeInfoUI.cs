/*
 * Stores a goods ID and name given through InitGoodsInfo and hands them back through getters, so a
 * pay UI node can report its item.
 */
using UnityEngine;

public class PayNodeInfoUI : MonoBehaviour
{
	private int m_goodsID;
	private string m_goodsName;

	public PayNodeInfoUI()
	{
	}

	public void InitGoodsInfo(int goodsID, string goodsName)
	{
		m_goodsID = goodsID;
		m_goodsName = goodsName;
	}

	public int GetGoodsID()
	{
		return m_goodsID;
	}

	public string GetGoodsName()
	{
		return m_goodsName;
	}

	private void Start()
	{
		
	}

	private void Update()
	{
	}

}
