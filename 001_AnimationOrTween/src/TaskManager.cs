/*
 * Keeps the task table in memory and answers queries against it. On Start, unless already
 * initialized, it fetches the asset named "TaskDatabase" from LoadAssetManager, adopts its task
 * list through LoadTaskConfig, and then asks the loader to release that asset. Lookups scan the
 * list by id or by type. The two progress checks look a task up by id and compare a
 * caller-supplied value against its target. Access goes through Instance(), which adds the
 * component through KernelManager on the first call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;

public class TaskManager : MonoBehaviour {

    /// <summary>
    /// Kinds of counters a task can track. The progress checks below treat every value except
    /// TASK_TYPE_NULL in the same way.
    /// </summary>
    public enum TaskType
    {
        TASK_TYPE_NULL = 0,
        TASK_TYPE_DISTANCE = 1,                 //行进距离
        TASK_TYPE_OBSTACLE = 2,                 //碰撞到障碍物的次数
        TASK_TYPE_SUBWAY = 3,                   //地铁奔跑的次数
        TASK_TYPE_SPRING = 4,                   //弹簧办的次数
        TASK_TYPE_GOLD_BY_MAGNET = 5,           //磁铁吸的金币数
        TASK_TYPE_ATTACK_BOSS = 6,              //攻击BOSS次数
        TASK_TYPE_ADD_SPEED = 7,                //周期性加速次数
        TASK_TYPE_RUNNING_TIME = 8,             //持续奔跑时间
        TASK_TYPE_PRIMITIVE = 9,                //达到摩天大楼
        TASK_TYPE_TREASURE_BOX = 10,            //收集宝箱个数
        TASK_TYPE_GET_GOLD=11,                 //收集金币
        TASK_TYPE_GET_BLUE_STAR=12,             //收集蓝色星星
        
    }

    /// <summary>
    /// Assigned only inside Instance(); neither Start nor any other method sets it.
    /// </summary>
    private static TaskManager s_Instance;
    public static TaskManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = KernelManager.Instance().AddKernel<TaskManager>();
        }

        return s_Instance;
    }

    /// <summary>
    /// Starts empty, so a lookup before loading finds nothing instead of throwing. LoadTaskConfig
    /// replaces it with the database's own list object, not with a copy.
    /// </summary>
    List<TaskConfig> m_TaskConfigs = new List<TaskConfig>();

    /// <summary>
    /// LoadTaskConfig sets this true even when the list turns out null or empty, so it means that a
    /// load was attempted, not that data is present.
    /// </summary>
    private bool m_bIsInitialized = false;
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    void Start () {
        // Skips the asset fetch when LoadTaskConfig was already called directly before Start ran.
        if (!m_bIsInitialized)
        {
            TaskConfigDatabase taskConfigDatabase = LoadAssetManager.Instance().GetDataBaseObj("TaskDatabase") as TaskConfigDatabase;
            LoadTaskConfig(taskConfigDatabase);
            // Release comes only after the list reference has been taken from the database.
            LoadAssetManager.Instance().ReleaseDBObj("TaskDatabase");
        }
    }



    /// <summary>
    /// Can also be called directly with any database. A null list is logged as an error and leaves
    /// m_TaskConfigs null. An empty list only gets an informational log.
    /// </summary>
    public void LoadTaskConfig(TaskConfigDatabase database)
    {
        m_TaskConfigs = database.tasks;
        m_bIsInitialized = true;

        if (null == m_TaskConfigs) {
            Debug.LogError("m_TaskConfigs is null");
            return;
        }
        if(m_TaskConfigs.Count <= 0) {
            Debug.Log("m_TaskConfigs's length is 0");
        }
    }

    public TaskConfig GetTaskConfig(int iTaskID)
    {
        // Find returns the first match, so with duplicate ids the earlier entry wins. No match
        // yields null.
        TaskConfig tempTaskConfig = m_TaskConfigs.Find((TaskConfig task) =>
        {
            if (task.iTaskID == iTaskID)
            {
                return true;
            }
            return false;

        });

        if (tempTaskConfig == null)
        {
            Debug.LogError(string.Format("-----Task [{0}] data is null", iTaskID));
        }

        return tempTaskConfig;
    }

    public List<TaskConfig> GetSameTypeTaskConfig(TaskType type)
    {
        // Returns a new list of every entry of the given type, in table order. It is empty if
        // nothing matches.
        List<TaskConfig> tempTaskConfig = m_TaskConfigs.FindAll((TaskConfig task) =>
        {
            if (task.eTaskType == type)
            {
                return true;
            }
            return false;

        });

        return tempTaskConfig;
    }

    /// <summary>
    /// Compares value with the task's iTaskValue. For example, with a target of 500, a value of 500
    /// returns true and 499 returns false. Unknown ids and TASK_TYPE_NULL return false.
    /// </summary>
    public bool IsCompleteTask(int iTaskID, int value) {
        TaskConfig taskConfig = GetTaskConfig(iTaskID);
        if(null == taskConfig) {
            Debug.LogError("get taskConfig by id, but the result is null");
            return false;
        }

        switch (taskConfig.eTaskType)
        {
            case TaskType.TASK_TYPE_DISTANCE:           //行进距离
            case TaskType.TASK_TYPE_OBSTACLE:           //碰撞到障碍物的次数
            case TaskType.TASK_TYPE_SUBWAY:             //地铁奔跑的次数
            case TaskType.TASK_TYPE_SPRING:             //弹簧办的次数
            case TaskType.TASK_TYPE_GOLD_BY_MAGNET:     //磁铁吸的金币数
            case TaskType.TASK_TYPE_ATTACK_BOSS:        //攻击BOSS次数
            case TaskType.TASK_TYPE_ADD_SPEED:          //奔跑距离提升
            case TaskType.TASK_TYPE_RUNNING_TIME:       //持续奔跑时间
            case TaskType.TASK_TYPE_PRIMITIVE:          //达到摩天大楼
            case TaskType.TASK_TYPE_TREASURE_BOX:       //收集宝箱个数
            case TaskType.TASK_TYPE_GET_GOLD:           //收集金币
            case TaskType.TASK_TYPE_GET_BLUE_STAR:      //收集蓝色星星
                if (value >= taskConfig.iTaskValue)
                {
                    return true;
                }
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns percentage progress, clamped at 100 once value reaches the target. Below the target
    /// the fraction is truncated. For example, 333 of a target of 500 is 66.6, which returns 66.
    /// Unknown ids and TASK_TYPE_NULL give 0.
    /// </summary>
    public int TaskCompleteRate(int iTaskID, int value) {
        TaskConfig taskConfig = GetTaskConfig(iTaskID);
        if (null == taskConfig) {
            Debug.LogError("get taskConfig by id, but the result is null");
            return 0;
        }


        switch (taskConfig.eTaskType) {
            case TaskType.TASK_TYPE_DISTANCE:           //行进距离
            case TaskType.TASK_TYPE_OBSTACLE:           //碰撞到障碍物的次数
            case TaskType.TASK_TYPE_SUBWAY:             //地铁奔跑的次数
            case TaskType.TASK_TYPE_SPRING:             //弹簧办的次数
            case TaskType.TASK_TYPE_GOLD_BY_MAGNET:     //磁铁吸的金币数
            case TaskType.TASK_TYPE_ATTACK_BOSS:        //攻击BOSS次数
            case TaskType.TASK_TYPE_ADD_SPEED:          //奔跑距离提升
            case TaskType.TASK_TYPE_RUNNING_TIME:       //持续奔跑时间
            case TaskType.TASK_TYPE_PRIMITIVE:          //达到摩天大楼
            case TaskType.TASK_TYPE_TREASURE_BOX:       //收集宝箱个数
            case TaskType.TASK_TYPE_GET_GOLD:           //收集金币
            case TaskType.TASK_TYPE_GET_BLUE_STAR:      //收集蓝色星星
                if (value >= taskConfig.iTaskValue)
                {
                    return 100;
                }
                // Dividing as floats keeps small ratios from collapsing to 0 under integer
                // division. The int cast then drops the fractional part.
                return (int)((float)value / (float)taskConfig.iTaskValue * 100);
            default:
                return 0;
        }
    }
}
