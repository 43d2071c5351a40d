/*
 * Parses tip-ball settings from JSON into TipballConfigItem values keyed by each entry's "id"
 * field: start position, facing, speed, wall and part reactions, move mode, aim mode and a raw aim
 * parameter. Fill reads each field as a string and converts it, adding to items without clearing.
 * Among the numeric fields only resultType is optional; it stays Success when empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Miroza;
using Miroza.Config;
using LitJson;
using UnityEngine;
 
/// <summary>
/// 保存小球的移动，拍动以及找可控部件
/// </summary>
public class TipballConfig : IConfig
{
    #region TipballMoveType

    public enum TipballMoveType
    {
        /// <summary>
        /// 站立
        /// </summary>
        Stand = 0,

        /// <summary>
        /// 自动移动
        /// </summary>
        AutoMove = 1,

        /// <summary>
        /// 站立与转动惯量部件共同运动
        /// </summary>
        StandMotorFollow = 2
    }
    #endregion

    #region TipballAimType

    public enum TipballAimType
    {
        /// <summary>
        /// 飞向一个坐标点
        /// </summary>
        AimPoint = 1,

        /// <summary>
        /// 飞向一个小球
        /// </summary>
        AimTipball = 2
    }
    #endregion

    /// <summary>
    /// Outcome when the player finds the ball; the struct default is Success.
    /// </summary>
    public enum ResultType
    { 
        Success = 0,
        Fail = 1
    }

    #region TipballConfigItem

    public struct TipballConfigItem
    {
        /// <summary>
        /// ID
        /// </summary>
        public int _id;

        /// <summary>
        /// 小球位置
        /// </summary>
        public Vector3 _pos;

        /// <summary>
        /// 初始朝向
        /// </summary>
        public int _orginDirection;

        /// <summary>
        /// 速度
        /// </summary>
        public float _speed;

        /// <summary>
        /// 是否会随着碰撞墙壁自动反向
        /// </summary>
        public bool _autoTurn;

        /// <summary>
        /// 是否会随着碰撞部件自动跳动
        /// </summary>
        public bool _autoJump;

        /// <summary>
        /// 玩家找到小球后的处理结果
        /// </summary>
        public ResultType _resultType;

        /// <summary>
        /// 小球运动类型
        /// </summary>
        public TipballMoveType _moveType;

        /// <summary>
        /// 小球运动方式
        /// </summary>
        public TipballAimType _aimType;

        /// <summary>
        /// 运动方式参数字符串
        /// </summary>
        public string _aimParam;
    }
    #endregion

    /// <summary>
    /// Ball items keyed by the id read from each entry.
    /// </summary>
    public Dictionary<int, TipballConfigItem> items = new Dictionary<int, TipballConfigItem>();
    public static TipballConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<TipballConfig>();
        }
    }

    public TipballConfigItem Get(int index)
    {
        // Throws KeyNotFoundException for an id that was not loaded.
        return items[index];
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            TipballConfigItem item = new TipballConfigItem();
            int id = int.Parse(iitem.TryGetString("id", string.Empty));
            item._id = id;
            string posString = iitem.TryGetString("pos", string.Empty);
            var pos = posString.Split('|');
            // Position is "x|y" with z fixed at 0, e.g. "1.5|-2" gives (1.5, -2, 0); parts after
            // the second are ignored and fewer than two throw.
            item._pos = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), 0);//小球位置
            // Direction maps 0 to 0, 1 to -1 and any other integer to 1; the field is parsed twice
            // when it is not 0.
            item._orginDirection = int.Parse(iitem.TryGetString("direction", string.Empty)) == 0 ? 0 : (int.Parse(iitem.TryGetString("direction", string.Empty)) == 1 ? -1 : 1);//初始朝向
            item._speed = float.Parse(iitem.TryGetString("speed", string.Empty), CultureInfo.InvariantCulture);//速度
            // Any nonzero autoTurn or autoJump value enables the flag.
            item._autoTurn = int.Parse(iitem.TryGetString("autoTurn", string.Empty)) == 0 ? false : true;//是否会随着碰撞墙壁自动反向
            // The move type comes from the "autoMove" key and is cast unchecked, so 1 gives
            // AutoMove.
            item._moveType = (TipballMoveType)int.Parse(iitem.TryGetString("autoMove", string.Empty));//小球的运动类型
            item._autoJump = int.Parse(iitem.TryGetString("autoJump", string.Empty)) == 0 ? false : true;//是否会随着碰撞部件自动跳动
            string resultType = iitem.TryGetString("resultType", string.Empty);
            if (!string.IsNullOrEmpty(resultType))
            {
                item._resultType = (ResultType)int.Parse(resultType);//玩家找到小球后的处理结果
            }
            // The aim type has no 0 member, so a 0 in "aimType" is kept as a bare number.
            item._aimType = (TipballAimType)int.Parse(iitem.TryGetString("aimType", string.Empty));//运动方式
            item._aimParam = iitem.TryGetString("aimParam", string.Empty);//运动方式参数字符串

            // A repeated id makes Dictionary.Add throw ArgumentException.
            items.Add(id, item);
        }
    }
}
