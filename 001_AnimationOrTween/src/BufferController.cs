/*
 * Creates, finds and removes the timed buffer components on this controller's GameObject, at most
 * one component per BufferType, and reports changes through three events. AddBuffer either
 * restarts the timer of a component that is already there or adds a new one. For some types it
 * also plays a sound. It returns the component so the caller can pass it init data with
 * InitBuffer. DeleteBuffer and DeleteAllBuffer only ask buffers to stop through ForceStop, and
 * each buffer then removes itself in its own Update. OnDestroy removes every Buffer component at
 * once.
 */
using UnityEngine;

/// <summary>
/// BufferController class is belong to system.
/// So when you want to make a buffer. Please find this script.
/// Add code in AddBuffer, create buffer.
/// </summary>
public class BufferController : MonoBehaviour
{

    /// <summary>
    /// For the buffers shown, ForceStop only sets the done flag, so the components stay attached
    /// until their next Update. Listeners still get true at once.
    /// </summary>
    public void DeleteAllBuffer()
    {
        Buffer[] bufferlist = gameObject.GetComponents<Buffer>();
        if (bufferlist != null)
        {
            for (int i = 0; i < bufferlist.Length; ++i)
            {
                bufferlist[i].ForceStop();
            }
        }

        if (OnBuffDelAllEvent != null)
        {
            OnBuffDelAllEvent(true);
        }
    }


    public Buffer AddBuffer(BufferType buffType)
    {
        Buffer newBuffer = null;

        // A dead player gets no buffer: the method returns null before it touches any component,
        // sound or OnBuffAddEvent.
        if (Master.Instance().GetTemporaryQuality().bIsDead)
        {
            return null;
        }

        // Every case follows one pattern. If a component of that class is already attached, its
        // timer is restarted with ResetPassTime, so picking it up again restarts the countdown
        // instead of adding a second component. Otherwise a new component is added, and its Awake
        // runs at once. Either way the caller still has to call InitBuffer with the right init
        // data.
        switch (buffType)
        {
            // 1, 加速buffer！在User的某速度下转换。
            case BufferType.BUF_ADD_SPEED:
            {
                AddSpeedBuffer addSpeedBuffer = gameObject.GetComponent<AddSpeedBuffer>();
                if(addSpeedBuffer != null)
                {
                    addSpeedBuffer.ResetPassTime();
                }
                else
                {
                    addSpeedBuffer = gameObject.AddComponent<AddSpeedBuffer>();
                }
                newBuffer = addSpeedBuffer;

                // Play the sound of "AddSpeed".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_ADDSPEED);
                break;
            }
            // 2, 双倍金币。
            case BufferType.BUF_DOUBLEGOLD:
            {
                DoubleCoinBuffer doubleGoldBuffer = gameObject.GetComponent<DoubleCoinBuffer>();
                if(doubleGoldBuffer != null)
                {
                    doubleGoldBuffer.ResetPassTime();
                }
                else
                {
                    doubleGoldBuffer = gameObject.AddComponent<DoubleCoinBuffer>();
                }
                newBuffer = doubleGoldBuffer;

                // Play the sound of "DoubleGold".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_DOUBLEGOLD);
                break;
            }
            // 3, 怪物时间。控制所有怪物到某速度移动。并不能杀掉玩家。
            case BufferType.BUF_ABNORMAL:
            {
                KongKimBuffer kongKimBuffer = gameObject.GetComponent<KongKimBuffer>();
                if(kongKimBuffer != null)
                {
                    kongKimBuffer.ResetPassTime();
                }
                else
                {
                    kongKimBuffer = gameObject.AddComponent<KongKimBuffer>();
                }
                newBuffer = kongKimBuffer;

                // Play the sound of "Abnormal".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_ABNORMAL);
                break;
            }

            // 4, 金币吸收
            case BufferType.BUF_MAGNET:
            {
                MagnetBuffer magnetBuffer = gameObject.GetComponent<MagnetBuffer>();
                if(magnetBuffer != null)
                {
                    magnetBuffer.ResetPassTime();
                }
                else
                {
                    magnetBuffer = gameObject.AddComponent<MagnetBuffer>();
                }
                newBuffer = magnetBuffer;

                // Play the sound of "Magent".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_MAGNET);
                break;
            }
            // 5, 飞机
            case BufferType.BUF_AIRPLANE:
            {
                AirPlaneBuffer newAirplaneBuff = gameObject.GetComponent<AirPlaneBuffer>();
                if(newAirplaneBuff != null)
                {
                    newAirplaneBuff.ResetPassTime();
                }
                else
                {
                    newAirplaneBuff = gameObject.AddComponent<AirPlaneBuffer>();
                }
                newBuffer = newAirplaneBuff;

                // Play the sound of "Airplane".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_AIRPLANE);
                break;
            }
            // 6, 防护罩
            case BufferType.BUF_SHIELD:
            {
                ShieldBuffer newShieldBuffer = gameObject.GetComponent<ShieldBuffer>();
                if(newShieldBuffer != null)
                {
                    newShieldBuffer.ResetPassTime();
                }
                else
                {
                    newShieldBuffer = gameObject.AddComponent<ShieldBuffer>();
                }
                newBuffer = newShieldBuffer;

                // Play the sound of "Shield".
                AudioMgr.Instance().PlaySoundEffect(AudioType.AD_BUF_SHIELD);
                break;
            }

            // 7, 小鸟
            case BufferType.BUF_GOD:
            {
                GodBuffer newGodBuffer = gameObject.GetComponent<GodBuffer>();
                if(newGodBuffer != null)
                {
                    newGodBuffer.ResetPassTime();
                }
                else
                {
                    newGodBuffer = gameObject.AddComponent<GodBuffer>();
                }
                // Unlike the first six cases, BUF_GOD, BUF_PET_ADD_SCORE and BUF_SKILL_SPURT play
                // no sound here.
                newBuffer = newGodBuffer;
                break;
            }
            // 8, 宠物加倍时间
            case BufferType.BUF_PET_ADD_SCORE:
            {
                PetAddScoreBuffer newBuffer1 = gameObject.GetComponent<PetAddScoreBuffer>();
                if(newBuffer1 != null)
                {
                    newBuffer1.ResetPassTime();
                }
                else
                {
                    newBuffer1 = gameObject.AddComponent<PetAddScoreBuffer>();
                }
                newBuffer = newBuffer1;
                break;
            }
			
			// 9, 技能冲刺
			case BufferType.BUF_SKILL_SPURT:
			{
				SkillSpurtBuffer SkillBuffer = gameObject.GetComponent<SkillSpurtBuffer>();
				if(SkillBuffer == null)
				{
					SkillBuffer = gameObject.AddComponent<SkillSpurtBuffer>();
				}
				else
				{
					SkillBuffer.ResetPassTime();
				}
				newBuffer = SkillBuffer;
				break;
			}
			
            // An unknown type only logs here and leaves newBuffer null.
            default:
            {
                Debug.LogError("---Buff [" + buffType + "] is err!");
                break;
            }
        }

        /// 同通知上层 Buff 更新.
        if (OnBuffAddEvent != null)
        {
            // This is raised before the null check, so listeners hear about every type that got
            // past the dead-player test, whether or not a component was made.
            OnBuffAddEvent(buffType);
        }

        if (newBuffer == null)
        {
            Debug.LogError("Add buff [" + buffType + "] fail!");
        }

        return newBuffer;
    }


    /// <summary>
    /// Gets the buffer. It can be null.
    /// </summary>
    /// <returns>The buffer.</returns>
    /// <param name="buffType">Buff type.</param>
    public Buffer GetBuffer(BufferType buffType)
    {
        // Maps each type to the same component class AddBuffer uses. It returns null for an
        // unknown type or when no component of that class is attached.
        switch (buffType)
        {
            // 1, 加速buffer！在User的某速度下转换。
            case BufferType.BUF_ADD_SPEED:
            {
                return gameObject.GetComponent<AddSpeedBuffer>();
            }
            // 2, 双倍金币。
            case BufferType.BUF_DOUBLEGOLD:
            {
                return gameObject.GetComponent<DoubleCoinBuffer>();
            }
            // 3, 怪物时间。控制所有怪物到某速度移动。
            case BufferType.BUF_ABNORMAL:
            {
                return gameObject.GetComponent<KongKimBuffer>();
            }
            // 4, 金币吸收
            case BufferType.BUF_MAGNET:
            {
                return gameObject.GetComponent<MagnetBuffer>();
            }
            // 5, 防护罩
            case BufferType.BUF_SHIELD:
            {
                return gameObject.GetComponent<ShieldBuffer>();
            }
            // 6, 小鸟
            case BufferType.BUF_GOD:
            {
                return gameObject.GetComponent<GodBuffer>();
            }
            // 7, 飞机
            case BufferType.BUF_AIRPLANE:
            {
                return gameObject.GetComponent<AirPlaneBuffer>();
            }
            // 8, 宠物加倍时间
            case BufferType.BUF_PET_ADD_SCORE:
            {
                return gameObject.GetComponent<PetAddScoreBuffer>();
            }
			// 9, 技能冲刺
			case BufferType.BUF_SKILL_SPURT:
			{
				return gameObject.GetComponent<SkillSpurtBuffer>();
			}
            default:
            {
                break;
            }
        }

        return null;
    }


    /// <summary>
    /// Deletes the buffer. And send notice to GameUI.
    /// </summary>
    /// <param name="buffType">Buff type.</param>
    public void DeleteBuffer(BufferType buffType)
    {
        // Removal is deferred: for the buffers shown, ForceStop sets the done flag and the
        // component destroys itself on its next Update. OnBuffDelEvent fires even when no buffer
        // of that type was found.
        Buffer bufff = GetBuffer(buffType);

        if(bufff != null)
        {
            bufff.ForceStop();
        }
        
        if(OnBuffDelEvent != null)
        {
            OnBuffDelEvent(buffType);
        }
    }


    // Buffer 状态改变值.
    public delegate void BuffValueChange<T>(T v);

    // 添加 Buffer 通知.
    public event BuffValueChange<BufferType> OnBuffAddEvent;
    // 删除 Buffer 通知.
    public event BuffValueChange<BufferType> OnBuffDelEvent;
    // 删除全部 Buffer 通知.
    public event BuffValueChange<bool> OnBuffDelAllEvent;


    void Update()
    {
        // Pressing A adds an airplane buffer and then calls InitBuffer on the result, the
        // add-then-init order that every caller of AddBuffer follows.
        if (Input.GetKeyDown(KeyCode.A))
        {
            AirPlaneBuffer airPlaneBuffer = AddBuffer(BufferType.BUF_AIRPLANE) as AirPlaneBuffer;

            if (null != airPlaneBuffer)
            {
                airPlaneBuffer.InitBuffer(new AirPlaneBuffer.AirPlaneInitData(10, 3, 3, "Bird"));
            }
        }
    }

    /// <summary>
    /// Unlike DeleteAllBuffer, this destroys the Buffer components directly, without ForceStop and
    /// without any event. Cleanup a buffer keeps in OnDestroy still runs, but cleanup a buffer does
    /// in its Update when it finishes does not.
    /// </summary>
    void OnDestroy()
    {
        Buffer[] bufferlist = gameObject.GetComponents<Buffer>();
        if (bufferlist != null)
        {
            for (int i = 0; i < bufferlist.Length; ++i)
            {
                if (null != bufferlist[i])
                {
                    GameObject.Destroy(bufferlist[i]);
                }
            }
        }
    }
}
