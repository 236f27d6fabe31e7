using System;
namespace pelsaZo.UploadChartEngine
{
        /// <summary>
        /// This is the primary Engine thats coordinates the set of handlers with respective work to upload the chart to the server.
        /// </summary>
        public class UploadChartEngine
        {
            /// <summary>
            /// Delegate used as a call back method for reporting the current state of the engine upload progress.
            /// </summary>
            /// <param name="state">The New upload state</param>
            public delegate void UploadStateChange(UploadStateType state);

            #region Data Members

            private UploadChartConfiguration _configuration;
            
            #endregion

            #region Constructor
        /// <summary>
        /// Initializes an instance of the UploadChartEngine
        /// </summary>
        /// <param name="configuration">The configuration of the upload process.</param>
        public UploadChartEngine(UploadChartConfiguration configuration) {
            // The constructor rejects a missing or empty handler table, so Upload can always look
            // handlers up.
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            if (_configuration.Handlers == null || _configuration.Handlers.Count == 0) {
                throw new ArgumentException("Handle parameter cannot be null or empty.", nameof(_configuration.Handlers));
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Coordinates the upload process of a particular chart.
        /// </summary>
        /// <param name="configuration">A Structure to encapsulate the normal data required for performing the operation.</param>
        /// <returns>HandlerResponse:  The results of processing the handler processes from start to completion or error exit.</returns>
        public HandlerResponse Upload(HandlerConfiguration configuration) {
            // Every upload starts at VerifyChartComplete, so that state must have a handler.
            var response = new HandlerResponse { NextState = UploadStateType.VerifyChartComplete };
            
            do {
                IChartUpload_Handler handle = null;
                // A state with no registered handler ends the run as Error instead of looping
                // forever.
                if (!_configuration.Handlers.TryGetValue(response.NextState, out handle)) {
                    response.NextState = UploadStateType.Error;
                }

                if (response.NextState != UploadStateType.Error && response.NextState != UploadStateType.Complete && handle != null) {
                    // Upload the Chart
                    response = handle.Handle(configuration);

                    //Set Current response.
                    configuration.ServerPrid = response.ServerPrid;
                    // A handler that returns null makes the loop condition throw
                    // NullReferenceException.
                    configuration.LastHandlerResponse = response;
                }

               
                
            } while (response.NextState != UploadStateType.Error && response.NextState != UploadStateType.Complete);

            return response;
        }
        #endregion

    }
}
