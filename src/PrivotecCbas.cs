/*
 * Turns tracking calls into tab-separated lines and hands them to the CbasData events. Every Send
 * method goes through StartTask. Under lock_obj, StartTask builds a CbasModel and either caches it
 * or renders it. Rendering copies the model into the static CbasFields slots, joins them by UUID
 * order, and then clears the per-record slots. The lock matters because the slots are shared, so
 * two records rendered at once would mix columns. Hardware lines skip the model and join the given
 * strings with the current Mark value.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Cbas
{
    public class PrivotecCbas
    {
        #region 静态实现
        public static readonly PrivotecCbas Current = new PrivotecCbas();
        #endregion

        #region 定义了须要向文本输入的模型
        /// <summary>
        /// These slots are emptied after each rendered record, so action, inputs, type, security
        /// and extra values never carry into the next line. A null dictionary therefore yields an
        /// empty Extra_Fields column.
        /// </summary>
        private List<CbasField> Input_KeyValuePairs { get; } = new List<CbasField>
        {
            CbasFields.Action_Name,
            CbasFields.Key_Input,
            CbasFields.Mouse_Input,
            CbasFields.Burying_Type,
            CbasFields.Extra_01,
            CbasFields.Extra_02,
            CbasFields.Extra_03,
            CbasFields.Security_Code,
            CbasFields.Security_Market,
            CbasFields.Extra_Fields
        };
        #endregion

        #region 定义输出数据模型
        /// <summary>
        /// The order of this list is not used, because Get_Data sorts by UUID. Key_Input (4)
        /// therefore comes before Mouse_Input (5), giving 19 columns that end with Mark.
        /// </summary>
        private List<CbasField> All_Ordered_KeyValuePairs { get; } = new List<CbasField>
        {
            CbasFields.Op_No,
            CbasFields.Op_Time,
            CbasFields.Theme_Type,
            CbasFields.Is_Delegate,
            CbasFields.User_ID,
            CbasFields.Qs_ID,
            CbasFields.OS_Version,
            CbasFields.Software_Version,
            CbasFields.Action_Name,
            CbasFields.Mouse_Input,
            CbasFields.Key_Input,
            CbasFields.Burying_Type,
            CbasFields.Security_Code,
            CbasFields.Security_Market,
            CbasFields.Extra_01,
            CbasFields.Extra_02,
            CbasFields.Extra_03,
            CbasFields.Extra_Fields,
            CbasFields.Mark
        };
        #endregion

        #region 定义锁对象
        /// <summary>
        /// Guards both the static slots and CachedData; StartTask and PushCacheData hold it.
        /// </summary>
        private object lock_obj { get; } = new object();
        #endregion
        /// <summary>
        /// 发送硬件信息
        /// </summary>
        /// <param name="fieldvalue"></param>
        public void SendHardwareInfo(params string[] fieldvalue)
        {
            // The values are joined with tabs, then Mark.Value is appended. That value is whatever
            // the last rendered record left, so ("a","b") gives "a\tb\thevofuture" under the
            // default mark. Each element has ToString called on it.
            var data = GetStringStartEndTrim(fieldvalue.GetEnumerator(), fieldvalue.Length, "\t");
            data.Append('\t');
            data.Append(CbasFields.Mark.Value);

            PushHardwarePrivotec(data.ToString(), CbasData.IsSendRightNow);
        }

        /// <summary>
        /// 发送动作
        /// </summary>
        /// <param name="keyInput"></param>
        /// <param name="mouseInput"></param>
        /// <param name="logmap"></param>
        /// <param name="isLazy"></param>
        /// <param name="isSendRightNow"></param>
        /// <param name="action_name"></param>
        public void SendAction(CbasKeyInput keyInput, CbasMouseInput mouseInput, Dictionary<string, string> logmap, bool isLazy, bool isSendRightNow, List<string> action_name)
        {
            // This is the only entry point that passes the caller's inputs and extra pairs, and
            // the only one where the caller chooses isLazy.
            StartTask(keyInput, mouseInput, CbasBurying.action, isLazy, isSendRightNow, logmap, action_name);
        }

        /// <summary>
        /// 发送展现
        /// </summary>
        /// <param name="isSendRgihtNow"></param>
        /// <param name="action_name"></param>
        public void SendShow(bool isSendRgihtNow, List<string> action_name)
        {
            StartTask(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.show, false, isSendRgihtNow, null, action_name);
        }

        /// <summary>
        /// 发送状态
        /// </summary>
        /// <param name="isLazy"></param>
        /// <param name="action_name"></param>
        public void SendStatus(bool isLazy, List<string> action_name)
        {
            // Passes false for sending now, but the global IsSendRightNow can still force an
            // immediate send.
            StartTask(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.status, isLazy, false, null, action_name);
        }

        /// <summary>
        /// 发送显示
        /// </summary>
        /// <param name="isSendRightNow"></param>
        /// <param name="action_name"></param>
        public void SendDisplay(bool isSendRightNow, List<string> action_name)
        {
            StartTask(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.dis, false, isSendRightNow, null, action_name);
        }

        /// <summary>
        /// Raises both events with an empty payload and true, gated by IsCbasEnabled like the other
        /// pushes.
        /// </summary>
        public void PushAll()
        {
            if (CbasData.IsCbasEnabled)
            {
                CbasData.PushHardwareCbas(string.Empty, true);
                CbasData.PushCbas(string.Empty, true);
            }
        }

        /// <summary>
        /// Only Path survives the replay. Every cached record, lazy actions included, goes out as a
        /// status with a fresh number and time, and the list is cleared after the loop. Both hold
        /// the lock that guards the cache, so a record cached meanwhile waits for the next call.
        /// </summary>
        public void PushCacheData()
        {
            lock (lock_obj)
            {
                for (int i = 0; i < CbasData.CachedData.Count; i++)
                    SendStatus(false, CbasData.CachedData[i].Path);

                CbasData.CachedData.Clear();
            }
        }

        private void PushPrivotec(string value, bool is_right_now = false)
        {
            if (CbasData.IsCbasEnabled)
            {
                CbasData.PushCbas(value, is_right_now);
            }
        }

        private void StartTask(CbasKeyInput keyInput, CbasMouseInput mouseInput, CbasBurying burying_type, bool isLazy, bool isSendRightNow, Dictionary<string, string> keyValuePair, List<string> action_name)
        {
            lock (lock_obj)
            {
                // A number is consumed even for lazy records. The replay takes a new one, so a
                // cached record numbered 5 never shows 5 in any line.
                var state = CbasModel.InitState(isLazy);
                state.CbasKeyInput = keyInput;
                state.CbasMouseInput = mouseInput;
                state.CbasBurying = burying_type;
                state.Path = action_name;
                state.KeyValuePair = keyValuePair;
                // Lazy records are cached before "hf" is added and before UserId is read. Both
                // happen when the replay goes through this method.
                if (isLazy)
                {
                    CbasData.CachedData.Add(state);
                }
                else
                {
                    if (state.Mark == "hevofuture")
                    {
                        // Path must not be null. Sending the same list twice gives "hf_hf_...".
                        state.Path.Insert(0, "hf");
                    }

                    // UserId is invoked only for rendered records and must be set by then.
                    state.UserId = CbasData.UserId.Invoke();
                    ConvertToStatic(state);
                    // Rendering must come after ConvertToStatic and before the slots below are
                    // cleared.
                    var data = Get_Data(All_Ordered_KeyValuePairs);

                    PushPrivotec(data.ToString(), CbasData.IsSendRightNow || isSendRightNow);

                    foreach (var item in Input_KeyValuePairs)
                    {
                        item.Value = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Columns are sorted by UUID, and a tab goes between each pair. With 19 fields that is 18
        /// tabs. A null value adds nothing but keeps its tabs.
        /// </summary>
        private StringBuilder Get_Data(List<CbasField> fields)
        {
            // 顺序传出
            StringBuilder data = new StringBuilder();
            int index = 0;
            int count = fields.Count;
            foreach (var item in fields.OrderBy(it => it.UUID))
            {
                data.Append(item.Value);
                if (index < count - 1)
                {
                    data.Append('\t');
                }
                index++;
            }

            return data;
        }

        private void PushHardwarePrivotec(string value, bool is_right_now)
        {
            if (CbasData.IsCbasEnabled)
            {
                CbasData.PushHardwareCbas(value, is_right_now);
            }
        }

        /// <summary>
        /// The separator follows every item but the last, given that length equals the item count:
        /// ["x","y"] gives "x\ty". An empty array gives an empty builder.
        /// </summary>
        private StringBuilder GetStringStartEndTrim(IEnumerator iterator, int length, string split_char)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int i = 0;
            while (iterator.MoveNext())
            {
                var value = iterator.Current.ToString();
                stringBuilder.Append(value);
                if (i < length - 1)
                    stringBuilder.Append(split_char);
                i++;
            }

            return stringBuilder;
        }

        /// <summary>
        /// Maps the kind to its code, for example status becomes "sta". A value outside the four
        /// mapped kinds throws KeyNotFoundException.
        /// </summary>
        private string GetValue(CbasBurying key)
        {
            Dictionary<CbasBurying, string> keyValuePairs = new Dictionary<CbasBurying, string>
            {
                { CbasBurying.action, "act" },
                { CbasBurying.status, "sta" },
                { CbasBurying.show, "show" },
                { CbasBurying.dis, "dis" }
            };

            return keyValuePairs[key];
        }

        /// <summary>
        /// Ctrl held with key value 65 gives "[1,0,0,65]".
        /// </summary>
        private string GetKeyInfo(CbasKeyInput cbasKeyInput)
        {
            StringBuilder data = new StringBuilder();
            data.Append('[');
            data.Append(Convert.ToInt32(cbasKeyInput.Ctrl_press));
            data.Append(',');
            data.Append(Convert.ToInt32(cbasKeyInput.Shift_press));
            data.Append(',');
            data.Append(Convert.ToInt32(cbasKeyInput.Alt_press));
            data.Append(',');
            data.Append(cbasKeyInput.Key_value);
            data.Append(']');
            return data.ToString();
        }

        /// <summary>
        /// A left double click with down_roll gives "[2,-1,0]".
        /// </summary>
        private string GetMouseInfo(CbasMouseInput cbasMouseInput)
        {
            StringBuilder data = new StringBuilder();
            data.Append('[');
            switch (cbasMouseInput.Left_value)
            {
                case CbasUserInput.click:
                    data.Append(1);
                    break;
                case CbasUserInput.d_click:
                    data.Append(2);
                    break;
                case CbasUserInput.c_roll:
                    data.Append(3);
                    break;
                case CbasUserInput.hover:
                    data.Append(4);
                    break;
                default:
                    data.Append(0);
                    break;
            }
            data.Append(',');

            switch (cbasMouseInput.Roll_value)
            {
                case CbasUserInput.up_roll:
                    data.Append(1);
                    break;
                case CbasUserInput.down_roll:
                    data.Append(-1);
                    break;
                default:
                    data.Append(0);
                    break;
            }

            data.Append(',');

            // 右键点击
            if (cbasMouseInput.Right_value == CbasUserInput.click)
            {
                data.Append(1);
            }
            else
            {
                data.Append(0);
            }
            data.Append(']');
            return data.ToString();
        }

        /// <summary>
        /// Overwrites every per-record slot except Extra_01 to Extra_03. Extra_Fields is written
        /// only when the dictionary is not null.
        /// </summary>
        private void ConvertToStatic(CbasModel model)
        {
            CbasFields.Op_No.Value = model.No.ToString();
            CbasFields.Op_Time.Value = model.OpTime.ToString();

            CbasFields.Key_Input.Value = GetKeyInfo(model.CbasKeyInput);
            CbasFields.Mouse_Input.Value = GetMouseInfo(model.CbasMouseInput);
            CbasFields.Burying_Type.Value = GetValue(model.CbasBurying);

            CbasFields.OS_Version.Value = model.OsVersion;
            CbasFields.Software_Version.Value = model.Mark + model.SoftWareVersion;
            CbasFields.Theme_Type.Value = model.Theme;
            CbasFields.User_ID.Value = model.UserId;
            CbasFields.Security_Code.Value = model.Security_Code;
            CbasFields.Security_Market.Value = model.Security_Market;

            CbasFields.Qs_ID.Value = model.QsId;

            var action_str = new StringBuilder();
            model.Path.ForEach(it => action_str.Append(it + "_"));
            // Drops the trailing "_". An empty Path leaves nothing to remove, and the call throws
            // ArgumentOutOfRangeException.
            action_str.Remove(action_str.Length - 1, 1);
            if (model.CbasBurying == CbasBurying.action && model.Path.Count > 1)
            {
                // For actions the last "_" becomes ".", so ["hf","main","buy"] gives
                // "hf_main.buy". If the last segment contains "_", the split falls inside that
                // segment.
                action_str[action_str.ToString().LastIndexOf('_')] = '.';
            }
            CbasFields.Action_Name.Value = action_str.ToString();

            var index = 0;
            if (model.KeyValuePair != null)
            {
                StringBuilder builder = new StringBuilder();
                // Pairs are written as "key:value" and joined by commas in enumeration order, so
                // {k:v, n:2} gives "k:v,n:2".
                foreach (var item in model.KeyValuePair)
                {
                    if (index != 0)
                        builder.Append(',');

                    builder.Append(item.Key);
                    builder.Append(':');
                    builder.Append(item.Value);

                    index++;
                }

                CbasFields.Extra_Fields.Value = builder.ToString();
            }

            CbasFields.Is_Delegate.Value = string.Empty;
            // SendHardwareInfo also appends this slot to hardware lines.
            CbasFields.Mark.Value = model.Mark;
        }
    }
}
