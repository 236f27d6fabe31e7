/*
 * Shows a patient record's mobile chat messages in a grid and gets them from a REST service.
 * Clicking a row shows the full message. If the message is an unacknowledged hospital-to-mobile or
 * room-assignment message, the click also marks it received and acknowledged, then reloads and
 * re-sorts the grid. Closing the window looks up the first row's patient and stores its unread and
 * total message counts in the local database through UpdateERChat. It then tells the chart and
 * patient record controllers to refresh. The REST address and key come from app settings read when
 * the window is created.
 */
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Presentation.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelsaZo.Presentation.Views
{
    public partial class ERChat : WindowBase, IERMobileChatView
    {
        /// <summary>
        /// Injected through the constructor and used only by UpdateERChat to reach the local
        /// database.
        /// </summary>
        private IConnectionManager _connectionManager;

        public ERChat(IConnectionManager connectionManager)
        {
            InitializeComponent();
            Closed += ERChatWindow_Closed;
            this._connectionManager = connectionManager;
        }

        /// <summary>
        /// Read from app settings once per window and passed to every REST call in this class.
        /// </summary>
        string RESTAPIURL = ConfigurationManager.AppSettings.Get("RestAPIURL");
        string EncodedBasicKey = ConfigurationManager.AppSettings.Get("EncodedBasicKey");
        #region Private Managers

        static string dbname = OptiMobileContext.Current.CurrentDatabaseName;
        static string pwd = OptiMobileContext.Current.DPArray;
        static string strSQlCEConnection = string.Format("data source={0};password={1};encrypt database=TRUE;", dbname, pwd);

        private void ERChatWindow_Closed(object sender, EventArgs e)
        {
            var ERChatWindow = (ERChat)sender;
            var ChatGrid = ERChatWindow.ChatGrid;
            if (ChatGrid.HasItems)
            {
                // Moves the current cell to the first row at the seventh column, so the grid needs
                // at least seven columns; only the first row's PRID is looked up and stored.
                ChatGrid.CurrentCell = new DataGridCellInfo(ChatGrid.Items[0], ChatGrid.Columns[6]);
                if (ChatGrid.CurrentCell != null)
                {
                    var value = ChatGrid.CurrentCell.Item;
                    long? PRID = Convert.ToInt64(((ERMobileChatModel)ChatGrid.CurrentCell.Item).PRID);

                    string respRestAPISummarySearch = string.Empty;
                    try
                    {
                        RestClient restClient = new RestClient();

                        respRestAPISummarySearch = restClient.SummarySearchByPRID(PRID, RESTAPIURL, EncodedBasicKey);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(LogType.FileLogger).Error(nameof(ERChatWindow_Closed), ex);
                    }
                    // If the request failed, the response stays empty and nothing reaches patients,
                    // so the local update is skipped but both refresh messages still go out.
                    PatientRsp patientResponse = JsonConvert.DeserializeObject<PatientRsp>(respRestAPISummarySearch);
                    List<Patient> patients = new List<Patient>();

                    if (patientResponse != null && patientResponse.value != null)
                    {
                        patientResponse.value.ForEach(p =>
                        {
                            p.MessageCount = p.MessageCount;
                            p.UnreadMobileMessageCount = p.UnreadMobileMessageCount;
                            patients.Add(p);

                        });
                    }

                    // Only the first returned patient counts. With PRID 42, 3 unread and 10 total,
                    // the stored description is "42|3|10|"; a null count leaves its slot empty, as
                    // in "42||10|".
                    if (patients.Count > 0)
                    {
                        int? unReadMsg = patients[0].UnreadMobileMessageCount;
                        int? msgCount = patients[0].MessageCount;
                        UpdateERChat("ERChat", PRID.ToSafeString() + "|" + unReadMsg + "|" + msgCount + "|", PRID.ToSafeString());
                    }
                    // These two messages go out whether or not the counts were stored, so both
                    // controllers refresh every time a grid with rows is closed.
                    Messenger.Default.Send<object, ChartController>("UpdateIcon");
                    Messenger.Default.Send<object, PatientRecordController>("UpdateRecords");
                }
            }
        }

        /// <summary>
        /// Runs the UpdateResponseNotification statement with the action, the pipe-separated
        /// description and the requester as named parameters, inside a tracer scope.
        /// </summary>
        public void UpdateERChat(string RESPACTION, string RESPACTIONDESC, string REQUESTEDBY)
        {
            using (new Tracer("ChartGateway-UpdateERChat"))
            {
                List<DatabaseHelperParameter> planParam = new List<DatabaseHelperParameter>()
                                             {
                                             new DatabaseHelperParameter("@RESPACTION",RESPACTION)  ,
                                             new DatabaseHelperParameter("@RESPACTIONDESC",RESPACTIONDESC) ,
                                             new DatabaseHelperParameter("@REQUESTEDBY",REQUESTEDBY)
                                             };
                DataAccessHelper.ExecuteNonQuery(_connectionManager, StringsResource.UpdateResponseNotification, planParam);
            }
        }

        #endregion Private Managers

        private void ChatGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The view model may be absent; then the message text is still shown but nothing is
            // sent or reloaded.
            var model = this.DataContext as ERMobileChatViewModel;
            string PRID;
            var dataGrid = sender as DataGrid;
            if (dataGrid.SelectedValue != null)
            {
                long id = ((ERMobileChatModel)dataGrid.SelectedValue).ID;
                txtViewMsg.Text = ((ERMobileChatModel)dataGrid.SelectedValue).Message;
                var ackDate = ((ERMobileChatModel)dataGrid.SelectedValue).AckDate;
                PRID = ((ERMobileChatModel)dataGrid.SelectedValue).PRID;
                var MessageType = ((ERMobileChatModel)dataGrid.SelectedValue).MessageType;

                // An empty AckDate marks a message that has not been acknowledged yet; the type
                // check trims and ignores case, so " roomassignment" also matches.
                if (model != null && string.IsNullOrEmpty(ackDate))
                {
                    if (MessageType.Trim().ToUpper() == "FromHospToMobile".ToUpper() || MessageType.Trim().ToUpper() == "RoomAssignment".ToUpper())
                    {
                        try
                        {
                            RestClient restClient = new RestClient();
                            // Received is sent before Acknowledge, and then the whole message list
                            // for the PRID is fetched again so the grid shows the new
                            // acknowledgment dates.
                            string respReceived = restClient.Received(id, RESTAPIURL, EncodedBasicKey);
                            string respAcknowledge = restClient.Acknowledge(id, RESTAPIURL, EncodedBasicKey);

                            string respRestAPI = restClient.GetMobileMessage(PRID,RESTAPIURL,EncodedBasicKey);

                            ObservableCollection<ERMobileChatModel> values = new ObservableCollection<ERMobileChatModel>();

                            MessageRsp res = JsonConvert.DeserializeObject<MessageRsp>(respRestAPI);
                            model.GridValue.Clear();

                            res.value.ForEach(p =>
                            {
                                model.GridValue.Add(new ERMobileChatModel()
                                {
                                    PRID = PRID,
                                    ID= p.ID,
                                    MessageType = p.MESSAGE_TYPE,
                                    Date = (p.DT_RECEIVED_Converted = p.DT_SENT.DateTime.ToString("MM-dd-yyyy HH:mm:ss")),
                                    Message = p.MESSAGE,
                                    MessagePreview = !string.IsNullOrWhiteSpace(p.MESSAGE) && p.MESSAGE.Length >= 20
                                    ? p.MESSAGE.Substring(0,20) + "..." : p.MESSAGE,
                                    AckDate = p.DT_ACK.ToString()
                                });
                            });
                            // An ObservableCollection cannot sort in place, so the sorted rows are
                            // copied out and the grid is refilled. The sort compares the
                            // "MM-dd-yyyy" strings, so month ranks before year: "12-01-2023" sorts
                            // above "01-05-2024".
                            values.AddRange(model.GridValue.OrderByDescending(p => p.Date));
                            model.GridValue.Clear();
                            model.GridValue.AddRange(values);                            
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the REST calls or the parsing is only logged; a
                            // failure after the grid was cleared leaves it empty.
                            LogManager.GetLogger(LogType.FileLogger).Error(nameof(ChatGrid_MouseLeftButtonUp), ex);
                        }
                    }
                }
            }
        }
    }
}
