using UnityEngine;
using System.Collections.Generic;


public class DataManager : MonoBehaviour {

	public static Dictionary<int, STRUCT_UNITDATA> g_UnitData = null;
	public static List<STRUCT_EVENTDATA> g_EventData;

	static DataManager m_Instance;
	public DataManager()
	{
	}
	public static DataManager Inst()
	{
		return m_Instance;
	}

	
	/******************************************************************************** 
	초기자료를 모두 읽는다.
	*********************************************************************************/
	void Awake()
	{
		// Inst() returns null until this Awake runs, so callers must not use it earlier.
		m_Instance = this;

		// Localization is loaded before the tables so text lookups work once Awake returns.
		TextAsset data = Resources.Load ("table/Localization") as TextAsset;
		Localization.LoadCSV( data, false );

		List<Dictionary<string, object>> data_1;
		string temp;
		int nourit;


		g_UnitData = new Dictionary<int, STRUCT_UNITDATA>();
		data_1 = CSVReader.ReadAsset("table/Unitdata");
		for (int i = 0; i < data_1.Count; i++) {
			temp = data_1[i]["idx"].ToString();
			// int.Parse throws on a blank or non-numeric idx, so one bad row aborts Awake and
			// leaves g_UnitData partly filled and g_EventData null.
			nourit = int.Parse(temp);

			STRUCT_UNITDATA unitdata = new STRUCT_UNITDATA ();
			unitdata.obj = data_1 [i] ["obj"].ToString();

			temp = data_1[i]["BaseRate"].ToString();
			// TryParse writes 0 on failure, so an empty or malformed cell becomes 0 rather than
			// stopping the load.
			int.TryParse(temp, out unitdata.GenRate);
			temp = data_1[i]["CollisionType"].ToString();
			int.TryParse(temp, out unitdata.CollisionType);
			temp = data_1[i]["mode"].ToString();
			int.TryParse(temp, out unitdata.GameMode);
			temp = data_1[i]["price"].ToString();
			int.TryParse(temp, out unitdata.Price);
			temp = data_1[i]["Speed"].ToString();
			float.TryParse(temp, out unitdata.Speed);
			temp = data_1[i]["linkpoint"].ToString();
			float.TryParse(temp, out unitdata.LinkPoint);
			temp = data_1[i]["eatpoint"].ToString();
			int.TryParse(temp, out unitdata.EatPoint);
			unitdata.Des = data_1[i]["Des"].ToString();
			unitdata.Msg = data_1[i]["msg"].ToString();

			// Add throws on a repeated idx, so each idx must be unique in the unit table.
			g_UnitData.Add(nourit, unitdata);
		}

		g_EventData = new List<STRUCT_EVENTDATA>();
		data_1 = CSVReader.ReadAsset("table/EventData");
		for (int i = 0; i < data_1.Count; i++) {
			STRUCT_EVENTDATA struct_eventdata = new STRUCT_EVENTDATA ();
			
			temp = data_1[i]["Event_Char"].ToString();
			int.TryParse(temp, out struct_eventdata.Event_Unit);
			temp = data_1[i]["EventValue"].ToString();
			int.TryParse(temp, out struct_eventdata.Event_Value);

			// Each event always carries five action slots; unused slots parse to 0.
			struct_eventdata.EventType = new int[5];
			struct_eventdata.EventParm1 = new int[5];
			struct_eventdata.EventParm2 = new int[5];
			temp = data_1[i]["Type1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[0]);
			temp = data_1[i]["Parm1_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[0]);
			temp = data_1[i]["Parm1_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[0]);

			temp = data_1[i]["Type2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[1]);
			temp = data_1[i]["Parm2_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[1]);
			temp = data_1[i]["Parm2_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[1]);

			temp = data_1[i]["Type3"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[2]);
			temp = data_1[i]["Parm3_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[2]);
			temp = data_1[i]["Parm3_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[2]);

			temp = data_1[i]["Type4"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[3]);
			temp = data_1[i]["Parm4_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[3]);
			temp = data_1[i]["Parm4_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[3]);

			temp = data_1[i]["Type5"].ToString();
			int.TryParse(temp, out struct_eventdata.EventType[4]);
			temp = data_1[i]["Parm5_1"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm1[4]);
			temp = data_1[i]["Parm5_2"].ToString();
			int.TryParse(temp, out struct_eventdata.EventParm2[4]);

			g_EventData.Add(struct_eventdata);
		}

		
	}

	/// <summary>
	/// Returns false and leaves unitdata untouched when the number is absent; throws if Awake has
	/// not run yet.
	/// </summary>
	public bool GetUnitData(int unit, ref STRUCT_UNITDATA unitdata)
	{
		if (g_UnitData.ContainsKey(unit) == false)
		{
			return false;
		}
		
		unitdata = g_UnitData[unit];
		
		return true;
	}

	public bool GetUnitEventData(int unit, ref STRUCT_EVENTDATA eventdata)
	{
		// Linear scan returns the first row whose Event_Unit matches; later rows for the same unit
		// are never returned.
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
