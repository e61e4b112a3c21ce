/*
 * Holds save data written with protobuf-net; each ProtoMember number identifies a field in the
 * stored bytes. SetSaveInfo fills every field from current state: a game ID and save version, the
 * int variables from index 512 up, and the read history. It also copies the viewed-image list, the
 * int map and the current quick and auto save numbers.
 */
using UnityEngine;
using System.Collections.Generic;
using DalraDor;
using DalraDor.Config;
using DalraDor.Value;
using ProtoBuf;

namespace DalraDor.Module.DalraDor2
{
    [ProtoContract]
    public class GlobalSaveDataCS2
    {
        [ProtoMember(1)]
        public string SaveDataID;

        [ProtoMember(2)]
        public int SaveDataVersion;

        [ProtoMember(3)]
        public List<int> variableData;

        [ProtoMember(4)]
        public Dictionary<string,int> alreadyReadInformation;
		
        [ProtoMember(5)]
        public int currentQuickSaveNo;

        [ProtoMember(6)]
        public int currentAutoSaveNo;

        [ProtoMember(7)]
        public List<string> alreadyViewedImageList;

        [ProtoMember(8)]
        public Dictionary<int, int> intMap;

        public GlobalSaveDataCS2()
        {
        }

        public void SetSaveInfo()
        {
            GameInformation information = ConfigData.Instance.gameInformation;

            //ゲームの情報
            this.SaveDataID = information.Brand +"-"+ information.Title +"-"+ information.Package;
            this.SaveDataVersion = information.SaveVersion;

            Variable<int> variable;

            // When the int variables have a parent set, that parent is saved instead of the
            // current set.
            if( VariableData.Instance.Data.IntVariable.ParentVariable != null )
            {
                variable = VariableData.Instance.Data.IntVariable.ParentVariable;
			}
			else
			{
				variable = VariableData.Instance.Data.IntVariable;
			}

			variableData = new List<int>();

            // Only entries from index 512 up are kept; if Count is 512 or less, the list is empty.
            for( int i=512;i<variable.Count;i++)
            {
				variableData.Add(variable[i]);
			}

			alreadyReadInformation = GlobalData.Instance.alreadyReadInformation.Export();

			currentQuickSaveNo = ModuleDalraDor2.DalraDor2.saveInformation.currentQuickIndex;
			currentAutoSaveNo = ModuleDalraDor2.DalraDor2.saveInformation.currentAutoIndex;

			alreadyViewedImageList = GlobalData.Instance.alreadyViewedImageList.Export();

			// The map is copied into a new dictionary, so later changes to the global map do not
			// alter this saved object.
			intMap = new Dictionary<int, int>(GlobalData.Instance.intMap.map);
		}
	}
}
