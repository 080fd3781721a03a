using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 보유 유닛, 골드, 최고점수 저장. "Data,골드,최고점수,유닛,유닛..." 한 줄로 FN.SetString 에 암호화해서 둔다.
/// 구글 저장 게임도 같은 문자열을 쓴다.
/// </summary>
public class SaveDataManager : MonoBehaviour {

	public class UnitData
	{
		public List<int> m_Unit = new List<int>();
		public int m_Gold = 0;
		public int m_BestScore = 0;

		public void AddGold(int gold)
		{
			m_Gold += gold;
		}

		public void UpdateScore(int score)
		{
			if(score > m_BestScore)
			{
				m_BestScore = score;
			}
		}

		public bool IsMyUnit(int unit)
		{
			return m_Unit.Contains(unit);
		}

		public void AddUnit(int unit)
		{
			if(IsMyUnit(unit) == false)
			{
				m_Unit.Add(unit);
			}
		}
	}

	public static UnitData m_UnitData = new UnitData();
	static string SAVE_KEY = "SaveData";

	void Awake()
	{
		LoadData();
	}

	/// <summary>
	/// 저장된 자료가 없으면 1번 유닛만 가지고 시작한다.
	/// </summary>
	public static void LoadData()
	{
		if(SetDataString(FN.GetString(SAVE_KEY)) == false)
		{
			m_UnitData = new UnitData();
			m_UnitData.AddUnit(1);
		}
	}

	public static void SaveData()
	{
		FN.SetString(SAVE_KEY, GetDataString());
	}

	public static string GetDataString()
	{
		string data = string.Format("Data,{0},{1}", m_UnitData.m_Gold, m_UnitData.m_BestScore);
		for(int i=0;i<m_UnitData.m_Unit.Count;i++)
		{
			data += "," + m_UnitData.m_Unit[i];
		}
		return data;
	}

	/// <summary>
	/// 첫 칸이 "Data" 가 아니거나 숫자가 아닌 칸이 있으면 false, 지금 자료는 그대로.
	/// </summary>
	public static bool SetDataString(string strData)
	{
		string[] strLoadData = strData.Split(',');
		if(strLoadData.Length < 3 || strLoadData[0].Equals("Data") == false)
		{
			return false;
		}

		UnitData data = new UnitData();
		int value;
		for(int i=1;i<strLoadData.Length;i++)
		{
			if(int.TryParse(strLoadData[i], out value) == false)
			{
				return false;
			}

			if(i == 1) data.m_Gold = value;
			else if(i == 2) data.m_BestScore = value;
			else data.AddUnit(value);
		}

		m_UnitData = data;
		return true;
	}

	/// <summary>
	/// 구글 저장 게임에서 받은 자료를 적용하고 저장한다.
	/// </summary>
	public static void LoadGoogleData(string strData)
	{
		if(SetDataString(strData))
		{
			SaveData();
		}
	}
}
