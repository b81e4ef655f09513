/*
 * Extends the history page to the customer's active appointment list by overriding
 * QueryAppointments. It adds actions that change an appointment's status through one blocking
 * server call in UpdateStatus. Accept, Decline, ConnectSign, Disconnect and Finish act on
 * SelectedItem, which must be set first; AssignPerson takes an id instead. AddRemoteSign registers
 * a connected screen under a fresh GUID and records the pairing in the shared AssistList, so
 * Disconnect and Finish can later find and remove it by appointment id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 远程协助预约列表：查询、接单、拒单、分派、连接、断开、完成
    /// </summary>
    public class AppointmentListVm : AppointmentHistVm
    {
        private AppointmentRecordDto _selectedItem;

        /// <summary>
        /// 选中的预约记录
        /// </summary>
        public AppointmentRecordDto SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        /// <summary>
        /// 选中的记录编号
        /// </summary>
        public string Ids { get; set; } = string.Empty;

        protected override Task<CzRamsGetAppointmentListResponse> QueryAppointments(CzRamsQueryAppointmentsParam param)
        {
            // Same paging parameters as the base, different endpoint; the base QueryData calls
            // this.
            return MainHttpMethod.Instance.GetCustomerAppointList(param);
        }

        /// <summary>
        /// 刷新表格，保留选中项
        /// </summary>
        public void RefreshDataGrid(int pageNo, bool keepSelect)
        {
            // The id is captured first because RefreshDataGrid rebuilds RecordList with new row
            // objects. The selection is then matched by Id, and SelectedItem becomes null if that
            // row is no longer on the page.
            string selectedId = SelectedItem?.Id;
            RefreshDataGrid(pageNo);
            if (keepSelect && selectedId != null)
            {
                SelectedItem = RecordList.FirstOrDefault(t => t.Id == selectedId);
            }
        }

        /// <summary>
        /// 操作后重新查询当前页
        /// </summary>
        public void UpdateDataGrid()
        {
            // Re-queries the current page; on failure the grid is left as it is.
            if (QueryData(CurrentIndex) == EErrorCode.Success)
            {
                RefreshDataGrid(CurrentIndex, true);
            }
        }

        /// <summary>
        /// 接单
        /// </summary>
        public EErrorCode Accept()
        {
            // Moves the appointment to Browse with the signed-in technician as handler.
            // SelectedItem must be set, or a NullReferenceException is thrown here, outside
            // UpdateStatus's try block.
            return UpdateStatus(SelectedItem.Id, (int)AssistStatus.Browse, MainHttpMethod.Instance.TechniqueUser.UserId, null);
        }

        /// <summary>
        /// 拒单，预约退回待分派
        /// </summary>
        public EErrorCode Decline(string reason)
        {
            // Sends Appoint with an empty handler id and the reason as the remark.
            return UpdateStatus(SelectedItem.Id, (int)AssistStatus.Appoint, string.Empty, reason);
        }

        /// <summary>
        /// 分派/改派工程师
        /// </summary>
        public EErrorCode AssignPerson(string id, AssignEngineerDto engineer)
        {
            // Assigning uses the same Browse status as accepting, but with the chosen engineer as
            // handler.
            return UpdateStatus(id, (int)AssistStatus.Browse, engineer.UserId, null);
        }

        /// <summary>
        /// 开始连接客户屏幕
        /// </summary>
        public EErrorCode ConnectSign()
        {
            return UpdateStatus(SelectedItem.Id, (int)AssistStatus.Operating, MainHttpMethod.Instance.TechniqueUser.UserId, null);
        }

        /// <summary>
        /// 断开/关闭：结束远程连接
        /// </summary>
        public EErrorCode Disconnect()
        {
            // Sends status 1 with no handler or remark; the local screen is removed only after the
            // server reports success.
            var rst = UpdateStatus(SelectedItem.Id, 1, null, null);
            if (rst == EErrorCode.Success)
            {
                RemoveRemoteSign(SelectedItem.Id);
            }
            return rst;
        }

        /// <summary>
        /// 完成：问题已解决
        /// </summary>
        public EErrorCode Finish()
        {
            // As with Disconnect, the local screen is removed only if the server accepts the Fixed
            // status.
            var rst = UpdateStatus(SelectedItem.Id, (int)AssistStatus.Fixed, null, null);
            if (rst == EErrorCode.Success)
            {
                RemoveRemoteSign(SelectedItem.Id);
            }
            return rst;
        }

        /// <summary>
        /// 登记已连接的客户屏幕
        /// </summary>
        public EErrorCode AddRemoteSign(JalnoRoSign sign, CzScreenLayoutInfo layout, int loginSpeed)
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                // The GUID in "N" format, 32 hex digits without hyphens, keys the new screen in
                // MagerScreenManage and links it to the AssistList entry.
                string guid = Guid.NewGuid().ToString("N");
                MagerScreenManage.Instance.NewScreen(guid, sign);
                // Without a layout, the screen is registered but its structure is not read, and
                // ret stays Success. If ReadScreenStructure fails, the assist entry is still added
                // and that error code is returned.
                if (layout != null)
                {
                    ret = MagerScreenManage.Instance.ReadScreenStructure(layout);
                }
                // SelectedItem must be set; its Id ties this entry to the appointment, which
                // RemoveRemoteSign uses later.
                MagerScreenManage.Instance.AssistList.Add(new CzAssistScreenDto
                {
                    AppointId = SelectedItem.Id,
                    ScreenName = SelectedItem.SignName,
                    ScreenAddr = SelectedItem.SignAddr,
                    ScreenGuid = guid,
                    Status = SelectedItem.Status,
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error("AddRemoteSign", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        private void RemoveRemoteSign(string appointId)
        {
            // Only the first matching entry is removed; the screen is removed before its list
            // entry.
            var scr = MagerScreenManage.Instance.AssistList.Find(t => t.AppointId == appointId);
            if (scr != null)
            {
                MagerScreenManage.Instance.RemoveScreen(scr.ScreenGuid);
                MagerScreenManage.Instance.AssistList.Remove(scr);
            }
        }

        private EErrorCode UpdateStatus(string id, int status, string handlerId, string remark)
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                CzRamsUpdateAppointmentParam param = new CzRamsUpdateAppointmentParam
                {
                    Id = id,
                    Status = status,
                    HandlerId = handlerId,
                    Remark = remark,
                };
                // Blocks until the server replies; an exception from Wait or a null result is
                // logged and mapped to EErrorCode.Error.
                var task = MainHttpMethod.Instance.UpdateAppointmentStatus(param);
                task.Wait();
                ret = (EErrorCode)task.Result.ErrorCode;
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateAppointmentStatus", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }
    }
}
