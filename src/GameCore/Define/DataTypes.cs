/*
 * Turns role and status enum values into Japanese display names by indexing a static array with
 * the value cast to byte.
 */
using UnityEngine;

//*セーブデータ集
namespace GameCore.Define
{
	public class RollName {
        // 定数宣言
		private static string[] ROLL_NAME  = { "未定", "社長", "事業部長", "マネージャー", "リーダー", "役職なし", "退職" };

        public RollName() {}
        public static string getName( RollType roll ) {
            // The enum order must match the array. A value of 7 or more throws
            // IndexOutOfRangeException.
            return ROLL_NAME [ (byte)roll ];
        }
    }

	public class StatusName {
        // 定数宣言
		private static string[] STATUS_NAME  = { "待機", "啓蒙", "営業", "出向" };

        public StatusName() {}
        public static string getName( StatusType status ) {
            return STATUS_NAME [ (byte)status ];
        }
    }
}
