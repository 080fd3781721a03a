/*
 * Loads the localization table and two CSV tables from Resources once, in Awake, into static
 * collections that GetUnitData and GetUnitEventData then query. Unit rows are keyed by their idx
 * column, while event rows are kept in file order and searched linearly. Awake must run before
 * either lookup, since both read the tables it creates.
 */
using UnityEngine;
using System.Collections.Generic;


public class DataManager : MonoBehaviour {

	public static Dictionary<int, STRUCT_UNITDATA> g_UnitData = null;
	public static List<STRUCT_EVENTDATA> g_EventData;

	static DataManager m_Instance;
	public DataManager()
	{
	}
	/// <summary>
	/// Returns the instance whose Awake ran last, or null if none has run yet.
	/// </summary>
	public static DataManager Inst()
	{
		return m_Instance;
	}

	
	/******************************************************************************** 
	초기자료를 모두 읽는다.
	*********************************************************************************/
	void Awake()
	{
		m_Instance = this;

		TextAsset data = Resources.Load ("table/Localization") as TextAsset;
		Localization.LoadCSV( data, false );

		List<Dictionary<string, object>> rows;
		string temp;
		int unitidx;


		g_UnitData = new Dictionary<int, STRUCT_UNITDATA>();
		rows = CSVReader.ReadAsset("table/Unitdata");
		// Each row must hold every column named below, because the row dictionary's indexer throws
		// on a missing key.
		for (int i = 0; i < rows.Count; i++) {
			temp = rows[i]["idx"].ToString();
			// idx goes through int.Parse, so a blank or non-numeric idx throws and stops loading,
			// and a repeated idx makes Add throw too.
			unitidx = int.Parse(temp);

			STRUCT_UNITDATA unitdata = new STRUCT_UNITDATA ();
			unitdata.obj = rows [i] ["obj"].ToString();

			temp = rows[i]["BaseRate"].ToString();
			// TryParse stores 0 when a cell is blank or not a number, so bad numeric cells load
			// silently as zero.
			int.TryParse(temp, out unitdata.GenRate);
			temp = rows[i]["CollisionType"].ToString();
			int.TryParse(temp, out unitdata.CollisionType);
			temp = rows[i]["mode"].ToString();
			int.TryParse(temp, out unitdata.GameMode);
			temp = rows[i]["price"].ToString();
			int.TryParse(temp, out unitdata.Price);
			temp = rows[i]["Speed"].ToString();
			float.TryParse(temp, out unitdata.Speed);
			temp = rows[i]["linkpoint"].ToString();
			float.TryParse(temp, out unitdata.LinkPoint);
			temp = rows[i]["eatpoint"].ToString();
			int.TryParse(temp, out unitdata.EatPoint);
			unitdata.Des = rows[i]["Des"].ToString();
			unitdata.Msg = rows[i]["msg"].ToString();

			g_UnitData.Add(unitidx, unitdata);
		}

		g_EventData = new List<STRUCT_EVENTDATA>();
		rows = CSVReader.ReadAsset("table/EventData");
		for (int i = 0; i < rows.Count; i++) {
			STRUCT_EVENTDATA struct_eventdata = new STRUCT_EVENTDATA ();
			
			temp = rows[i]["Event_Char"].ToString();
			int.TryParse(temp, out struct_eventdata.Event_Unit);
			temp = rows[i]["EventValue"].ToString();
			int.TryParse(temp, out struct_eventdata.Event_Value);

			// Each event row has five slots: columns TypeN, ParmN_1 and ParmN_2 go to index N-1 of
			// the three arrays, so Type2, Parm2_1 and Parm2_2 fill index 1.
			struct_eventdata.EventType = new int[5];
			struct_eventdata.EventParm1 = new int[5];
			struct_eventdata.EventParm2 = new int[5];
			temp = rows[i]["Type1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[0]);
			temp = rows[i]["Parm1_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[0]);
			temp = rows[i]["Parm1_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[0]);

			temp = rows[i]["Type2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[1]);
			temp = rows[i]["Parm2_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[1]);
			temp = rows[i]["Parm2_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[1]);

			temp = rows[i]["Type3"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[2]);
			temp = rows[i]["Parm3_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[2]);
			temp = rows[i]["Parm3_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[2]);

			temp = rows[i]["Type4"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[3]);
			temp = rows[i]["Parm4_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[3]);
			temp = rows[i]["Parm4_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[3]);

			temp = rows[i]["Type5"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[4]);
			temp = rows[i]["Parm5_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[4]);
			temp = rows[i]["Parm5_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[4]);

			g_EventData.Add(struct_eventdata);
		}

		
	}

	public bool GetUnitData(int unit, ref STRUCT_UNITDATA unitdata)
	{
		if (g_UnitData.ContainsKey(unit) == false)
		{
			// On a miss, unitdata keeps whatever value the caller passed in.
			return false;
		}
		
		unitdata = g_UnitData[unit];
		
		return true;
	}

	public bool GetUnitEventData(int unit, ref STRUCT_EVENTDATA eventdata)
	{
		// Returns the first row in file order whose Event_Unit matches, so later rows for the same
		// unit are never returned; on a miss, eventdata is left unchanged.
		for(int i=0; i < g_EventData.Count; i++)
		{
			if( g_EventData[i].Event_Unit == unit)
			{
				eventdata = g_EventData[i];
				return true;
			}
		}
		return false;
	}

}
