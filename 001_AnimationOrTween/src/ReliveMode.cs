using UnityEngine;
/// <summary>
/// @class ReliveMode
/// @brief 复活模块信息
/// </summary>
public class ReliveMode : MonoBehaviour
{
    /// <summary>
    /// Marks which relive channel this module belongs to.
    /// </summary>
    public  ReliveChannel   channel;       //复活模块对应的通道
}
