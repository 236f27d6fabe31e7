/*
 * Shows the chat messages for one chart and sends new ones through a REST client, using the
 * service URL and encoded key from the application settings. ShowWindow sets the chart and
 * receiving ids on the view model and loads the messages. The send command posts the typed text
 * and then reloads, and each reload rebuilds the grid and shows the dialog. Any failure in sending
 * or loading is logged locally and not rethrown.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;

namespace pelsaZo.Application.Controllers
{
    using pelsaZo.Common.Logger;
    using Newtonsoft.Json;
    public class ERMobileChatController : Controller
    {
        ERMobileChatViewModel model;

        public ERMobileChatController(ERMobileChatViewModel model)
        {
            this.model = model;
            // The command ignores its parameter and always sends the text currently held in the
            // model.
            model.SendChatCommand = new RelayCommand<object>((o) => SendChatCommand());
        }

        internal void ShowWindow(decimal ChartId, decimal RecHospId)
        {
            model.DisplayTitle = "ChartID#" + ChartId.ToString();
            model.PRID = ChartId;
            model.RecId = RecHospId;
            GetMsgDetails(model.PRID);
        }

        internal void SendChatCommand() // Send ER chat message
        {
            try
            {
                // Blank or whitespace-only input sends nothing and leaves the grid unchanged.
                if (!string.IsNullOrEmpty(model.EnterMobileMsgtoER.Trim()))
                {
                    string RestApiUrl = ConfigurationManager.AppSettings.Get("RestAPIURL");
                    string EncodedBasicKey = ConfigurationManager.AppSettings.Get("EncodedBasicKey");
                    RestClient Webp = new RestClient();
                    Webp.PostMobileMessage(model.PRID.ToString(), model.EnterMobileMsgtoER, model.RecId.ToString(), RestApiUrl, EncodedBasicKey);
                    // The input box is cleared only after the post call returns; if it throws, the
                    // catch skips the clear and the reload.
                    model.EnterMobileMsgtoER = string.Empty;
                    GetMsgDetails(model.PRID); //to refresh gridview after send a msg
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LocalOnly).Error("SendERChatMessage", ex);
            }
        }

        internal void GetMsgDetails(decimal PRID) // API call for ER chat messages
        {
            try
            {
                string RestApiUrl = ConfigurationManager.AppSettings.Get("RestAPIURL");
                string EncodedBasicKey = ConfigurationManager.AppSettings.Get("EncodedBasicKey");
                RestClient Webp = new RestClient();
                var GetSendMobilemsg = Webp.GetMobileMessage(PRID.ToSafeString(), RestApiUrl, EncodedBasicKey);
                // The JSON reply is read into a MessageRsp whose value list holds one entry per
                // message.
                MessageRsp resp = JsonConvert.DeserializeObject<MessageRsp>(GetSendMobilemsg);

                // The grid is emptied before it is refilled, so messages from a previous load
                // never stay on screen.
                model.GridValue.Clear();

                ObservableCollection<ERMobileChatModel> data = new ObservableCollection<ERMobileChatModel>();

                // Iterate through the response body
                resp.value.ForEach(val =>
                {
                    var ERMsg = new ERMobileChatModel
                    {
                        PRID = model.PRID.ToString(),
                        ID = val.ID,
                        Date = val.DT_RECEIVED_Converted = val.DT_SENT.DateTime.ToString("MM-dd-yyyy HH:mm:ss"),
                        Message = val.MESSAGE,
                        MessagePreview = (!string.IsNullOrWhiteSpace(val.MESSAGE) && val.MESSAGE.Length >= 20) ? val.MESSAGE.Substring(0, 20) + "..." : val.MESSAGE,
                        AckDate = val.DT_ACK.ToString(),
                        MessageType = val.MESSAGE_TYPE
                    };
                    model.GridValue.Add(ERMsg);
                });

                // Sorting the gridview to keep the latest message on top
                data.AddRange(model.GridValue.OrderByDescending(p => p.Date));
                model.GridValue.Clear();
                model.GridValue.AddRange(data);

                // The dialog is shown after every load, including the reload that follows a send.
                model.ShowDialog();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LocalOnly).Error("Get MSG API", ex);
            }
        }
    }



    // REST API Ack body for exception handling


    public class ExceptionMessage
    {
        public string NewPRID { get; set; }
        public string CustomMessage { get; set; }
        public string Message { get; set; }
    }
}
