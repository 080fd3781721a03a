using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 게임중 처음 얻은 유닛을 보여주는 화면.
/// </summary>
public class NewUnitScene : MonoBehaviour {

	static NewUnitScene m_Instance;

	public UILabel m_UnitLabel;

	public static NewUnitScene Inst()
	{
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// _start 번째(1부터) 유닛부터 유닛 자료의 설명과 메시지를 한 줄씩 적는다.
	/// </summary>
	public void BuildNewUnit(List<int> _newunit, int _start)
	{
		string text = string.Empty;

		for(int i=_start - 1;i<_newunit.Count;i++)
		{
			STRUCT_UNITDATA pdata = new STRUCT_UNITDATA();
			if(DataManager.Inst().GetUnitData(_newunit[i], ref pdata))
			{
				text += string.Format("{0} : {1}\n", pdata.Des, pdata.Msg);
			}
		}

		m_UnitLabel.text = text;
	}
}
