/*
 * Tracks one three-tier task whose three TaskConfig entries share a task type and have strictly
 * increasing target values, and turns a running counter into a star count and a 0–100 completion
 * rate. InitData (mission config) or WeekBattleInitData (week-battle reward data) loads and checks
 * the tiers and resets the counters. After that, the caller polls Update, which reads the matching
 * counter from Master and passes it to OnValueChange. GetCurTaskProgress reads the result back.
 */
using UnityEngine;

public class TaskProgress
{


    private TaskManager.TaskType m_type;     //任务类型

    private int m_currentIndex;              //记录第几个任务

    private int m_currentValue;              //现在达到的值

    /// <summary>
    /// Each finished tier is worth 33.3, so the rate runs 0 to 99.9 while in progress and is set to
    /// exactly 100 when the third tier completes.
    /// </summary>
    private float m_currentRate;             //整个任务的完成度   100% 代表完成

    /// <summary>
    /// The previous tier's target and the current one bound the range the rate interpolates over
    /// inside the active tier.
    /// </summary>
    private int m_lastTaskTarget;            //上一个任务目标（用来计算进度比）

    private int m_currentTaskTarget;         //这个任务目标（用来计算进度比）

    private int mCurTaskStar;               //目前任务已经达到的星级

    private TaskConfig[] m_taskArr = new TaskConfig[3];  //任务对象(3条)



    public TaskProgress()
    {

    }

    /// <summary>
    /// The three values are returned through ref parameters.
    /// </summary>
    public void GetCurTaskProgress(ref int iStar ,ref int iCurValue, ref float iPercent )
    {
        iStar = mCurTaskStar;
        iCurValue = m_currentValue;
        if (iStar == 3)
        {
            // At three stars the reported value is capped to the final target, even if the raw
            // counter has gone past it.
            iCurValue = m_taskArr[2].iTaskValue;
        }
        iPercent = m_currentRate;
    }

    /// <summary>
    /// When a lookup or check fails, this logs and returns, so all fields except the
    /// already-assigned m_taskArr entries keep their earlier values.
    /// </summary>
    public void InitData(int iMissionID)
    {
        int iActivityID = iMissionID;
        MissionConfig tembRef = MissionManager.Instance().GetMissionConfig(iActivityID);
        if( tembRef == null )
        {
            Debug.LogError(string.Format("-----Find MissionConfig [{0}] fail",iActivityID));
            return;
        }
        m_taskArr[0] = TaskManager.Instance().GetTaskConfig(tembRef.iFirstTaskID);
        m_taskArr[1] = TaskManager.Instance().GetTaskConfig(tembRef.iSecondTaskID);
        m_taskArr[2] = TaskManager.Instance().GetTaskConfig(tembRef.iThirdTaskID);

        if (m_taskArr[0] == null || m_taskArr[1] == null || m_taskArr[2] == null)
        {
            Debug.LogError("get taskconfig by id ,but the result is null");
            return;
        }



        if (m_taskArr[0].eTaskType != m_taskArr[1].eTaskType || m_taskArr[1].eTaskType != m_taskArr[2].eTaskType)
        {
            Debug.LogError("same mission,but task type is not same");
            return;
        }
      
        // Strictly increasing targets keep the rate denominator (current target minus last target)
        // positive for the second and third tiers.
        if (m_taskArr[0].iTaskValue >= m_taskArr[1].iTaskValue || m_taskArr[1].iTaskValue >= m_taskArr[2].iTaskValue)
        {
            Debug.LogError("same mission,but task type is not fit");
            return;
        }
        m_type = m_taskArr[0].eTaskType;
        m_currentIndex = 0;
        m_currentValue = 0;
        m_currentRate  = 0;
        m_lastTaskTarget = 0;
        mCurTaskStar = 0;
        m_currentTaskTarget = m_taskArr[0].iTaskValue;
    }

    /// <summary>
    /// Runs the same checks and reset as InitData, but takes its three task IDs from the
    /// week-battle reward data.
    /// </summary>
    public void WeekBattleInitData(int iMissionID)
    {
        
        m_taskArr[0] = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iFirstTaskID);
        m_taskArr[1] = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iSecondTaskID);
        m_taskArr[2] = TaskManager.Instance().GetTaskConfig(WeekBattleMgr.Instance().GetWeekBattleRewardData().iThirdTaskID);

        if (m_taskArr[0] == null || m_taskArr[1] == null || m_taskArr[2] == null)
        {
            Debug.LogError("get taskconfig by id ,but the result is null");
            return;
        }



        if (m_taskArr[0].eTaskType != m_taskArr[1].eTaskType || m_taskArr[1].eTaskType != m_taskArr[2].eTaskType)
        {
            Debug.LogError("same mission,but task type is not same");
            return;
        }

        if (m_taskArr[0].iTaskValue >= m_taskArr[1].iTaskValue || m_taskArr[1].iTaskValue >= m_taskArr[2].iTaskValue)
        {
            Debug.LogError("same mission,but task type is not fit");
            return;
        }
        m_type = m_taskArr[0].eTaskType;
        m_currentIndex = 0;
        m_currentValue = 0;
        m_currentRate = 0;
        m_lastTaskTarget = 0;
        mCurTaskStar = 0;
        m_currentTaskTarget = m_taskArr[0].iTaskValue;
    }

    public void Reset()
    {
        m_currentIndex = 0;
        m_currentValue = 0;
        m_currentRate = 0;
        m_lastTaskTarget = 0;
        mCurTaskStar = 0;
        // The configs are kept, so a new run can reuse them. The null check lets Reset be called
        // before any successful init without throwing.
        m_currentTaskTarget = m_taskArr[0] != null ? m_taskArr[0].iTaskValue : 0;
    }

    /// <summary>
    /// Task types not listed here fall to default and leave progress unchanged.
    /// </summary>
    public void Update()
    {
        switch (m_type)
        {
            case TaskManager.TaskType.TASK_TYPE_ADD_SPEED:
                //加速的同时跑了多少距离

                OnValueChange(Master.Instance().CurTreadAddSpeed);
                break;
            case TaskManager.TaskType.TASK_TYPE_ATTACK_BOSS:
                //打败boss的次数

                OnValueChange(Master.Instance().CurBeatBoss);
                break;
            // Distance and run time are float counters, truncated to int here before comparison.
            case TaskManager.TaskType.TASK_TYPE_DISTANCE:
                //距离跑到某点

                OnValueChange((int)(Master.Instance().CurDistance));
                break;
            case TaskManager.TaskType.TASK_TYPE_GOLD_BY_MAGNET:
                //磁铁吸金币个数

                OnValueChange(Master.Instance().CurMangetGold);
                break;
            case TaskManager.TaskType.TASK_TYPE_OBSTACLE:
                //撞不正常星星个数

                OnValueChange(Master.Instance().CurAbnormalCollideNum);
                break;
            case TaskManager.TaskType.TASK_TYPE_PRIMITIVE:
                //撞单体星星个数

                OnValueChange(Master.Instance().CurCollideMonster);
                break;
            case TaskManager.TaskType.TASK_TYPE_RUNNING_TIME:
                //跑步时间多长

                OnValueChange((int)(Master.Instance().CurRunTimeSpace));
                break;
            case TaskManager.TaskType.TASK_TYPE_SPRING:
                //弹弓个数

                OnValueChange(Master.Instance().CurTreadSpring);
                break;
            case TaskManager.TaskType.TASK_TYPE_SUBWAY:
                //进高速门次数

                OnValueChange(Master.Instance().CurDoor);
                break;
            case TaskManager.TaskType.TASK_TYPE_TREASURE_BOX:
                //打开宝箱个数

                OnValueChange(Master.Instance().CurTreasureBoxNum);
                break;
			case TaskManager.TaskType.TASK_TYPE_GET_GOLD:
				OnValueChange(Master.Instance().CurGold);
				break;
			case TaskManager.TaskType.TASK_TYPE_GET_BLUE_STAR:

					OnValueChange(Master.Instance().CurStarNum);
				
				break;
        default:
                break;
        }
    }

    public void OnValueChange(int value)
    {
        // Once the third tier is done, m_currentIndex is 3 and later values are ignored.
        if (m_currentIndex > 2)
        {
            return;
        }

        // An unchanged value returns before the rate is recomputed.
        int iDif = value - m_currentValue;
        if (iDif == 0)
        {
            //没有变化 直接退出
            return;
        }
      
        m_currentValue = value;


        // Example with targets 10, 20, 30: at index 0 a value of 15 passes 10, so the index
        // becomes 1, the last target becomes 10, the target becomes 20 and the star count becomes
        // 1. The rate is then 1*33.3 + (15-10)/(20-10)*33.3 = 49.95.
        if (m_currentValue >= m_currentTaskTarget)
        {
            m_currentIndex++;

            if (m_currentIndex <= 2)
            {
                m_lastTaskTarget = m_currentTaskTarget;
                m_currentTaskTarget = m_taskArr[m_currentIndex].iTaskValue;
            }
            else
            {
                // The star count is set directly rather than incremented, and the method returns
                // before the interpolation, which would index past the last tier.
                mCurTaskStar = 3;
                m_currentRate = 100;//100%了
                return;
            }
            mCurTaskStar++;

        }

        //进度比
        m_currentRate = m_currentIndex * 33.3f + ((m_currentValue - (float)m_lastTaskTarget) / (m_currentTaskTarget - m_lastTaskTarget)) * 33.3f;

        return;

    }



}
