/*
 * Checks chart requests before handing them to the chart repository, and writes a freshly fetched
 * basic authorization value onto each request once its checks pass. The checks match what the
 * repository places into paths, queries and bodies, so a blank or non-positive value is rejected
 * here instead of being sent. Requests are modified in place. Dispose closes the authorization
 * service taken in the constructor.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    /// <summary>
    /// The ChartingService class is used for making requests/responses to the pelsaZoAPI server through the ChartingRepository class
    /// </summary>    
    public class ChartingService : IChartingService, IDisposable
    {        
        private readonly IChartingRepository _chartRepository;
        private readonly IBasicAuthorizationService _basicAuthorizationService;

        /// <summary>
        /// Modular constructor
        /// </summary>
        /// <param name="chartRepository"></param>
        /// <param name="basicAuthorizationService"></param>
        public ChartingService(
            IChartingRepository chartRepository, 
            IBasicAuthorizationService basicAuthorizationService)
        {
            _chartRepository = chartRepository ?? throw new ArgumentNullException(nameof(chartRepository));
            _basicAuthorizationService = basicAuthorizationService ?? throw new ArgumentNullException(nameof(basicAuthorizationService));
        }

        /// <summary>
        /// Username, Password, ServiceId and Prid are required because the repository puts all of
        /// them in the close query. DeviceId is left unchecked because the repository omits it when
        /// blank.
        /// </summary>
        public GenericReturnType CloseChart(CloseChartRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.Username))
            {
                throw new ArgumentException("Username cannot be null or empty.", nameof(request.Username));
            }

            if (string.IsNullOrWhiteSpace(request.Password))
            {
                throw new ArgumentException("Password cannot be null or empty.", nameof(request.Password));
            }

            // ServiceId and Prid are compared with 1L, so zero and every negative value are
            // refused.
            if (request.ServiceId < 1L)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", nameof(request.ServiceId));
            }

            if (request.Prid < 1L)
            {
                throw new ArgumentException("Prid cannot be 0 or less than zero.", nameof(request.Prid));
            }

            // The authorization value is fetched only after every check passes, and it replaces
            // any value already on the caller's request.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _chartRepository.CloseChart(request);
        }

        public GenericReturnType UploadChart(UploadChartRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be a null or empty string.", nameof(request.DeviceId));
            }

            if (string.IsNullOrWhiteSpace(request.ChartXml))
            {
                throw new ArgumentException("ChartXml cannot be a null or empty string.", nameof(request.ChartXml));
            }

            // ServiceId is a string on this request type, so it is tested for blankness rather
            // than range.
            if (string.IsNullOrWhiteSpace(request.ServiceId))
            {
                throw new ArgumentException("ServiceId cannot be a null or empty string.", nameof(request.ServiceId));
            }

            if (string.IsNullOrWhiteSpace(request.SourceVersion))
            {
                throw new ArgumentException("SourceVersion cannot be a null or empty string.", nameof(request.SourceVersion));
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _chartRepository.UploadChart(request);                        
        }

        /// <summary>
        /// Every field the repository serializes into the image JSON body is checked before
        /// sending, along with ServiceId and DeviceId for the path.
        /// </summary>
        public void UploadChartImageBin64(UploadChartImageBin64Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.ImageColumnName64))
            {
                throw new ArgumentException("ImageColumnName64 cannot be a null or empty string.", nameof(request.ImageColumnName64));
            }

            if (string.IsNullOrWhiteSpace(request.Data64))
            {
                throw new ArgumentException("Data64 cannot be a null or empty string.", nameof(request.Data64));
            }

            // The value is compared with 1UL, so it is compared as an unsigned number and only
            // zero fails this check; the same applies to OrigPrid64.
            if (request.NewPrid64 < 1UL)
            {
                throw new ArgumentException("NewPrid64 cannot be 0 or less than zero.", nameof(request.NewPrid64));
            }

            if (request.OrigPrid64 < 1UL)
            {
                throw new ArgumentException("OrigPrid64 cannot be 0 or less than zero.", nameof(request.OrigPrid64));
            }

            // Null is refused because the repository serializes this DataTable into the body.
            if (request.TableData64 == null)
            {
                throw new ArgumentException("TableData64 cannot be null.", nameof(request.TableData64));
            }

            if (string.IsNullOrWhiteSpace(request.UtcOffSet64))
            {
                throw new ArgumentException("UtcOffSet64 cannot be null or empty.", nameof(request.UtcOffSet64));
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", nameof(request.ServiceId));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be null or empty.", nameof(request.DeviceId));
            }


            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            _chartRepository.UploadChartImageBin64(request);
        }

        /// <summary>
        /// This method takes a parameter, so it is an ordinary method and not the object finalizer.
        /// It forwards to FinalizeChart on the repository.
        /// </summary>
        public void Finalize(FinalizeChartRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", nameof(request.ServiceId));
            }

            // WebPrid is compared with 0UL, so only zero is refused. The repository places this
            // value in the finalize path.
            if (request.WebPrid <= 0UL)
            {
                throw new ArgumentException("WebPrid cannot be 0 or less than zero.", nameof(request.WebPrid));
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            _chartRepository.FinalizeChart(request);            
        }

        /// <summary>
        /// Checks ServiceId and WebPrid, the two values the repository puts in the path.
        /// IsPartialChart needs no check because either bool value is sent.
        /// </summary>
        public void SetPartialChartStatus(SetPartialChartStatusRequest request)
        {
            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", nameof(request.ServiceId));
            }
            if (request.WebPrid <= 0L)
            {
                throw new ArgumentException("WebPrid cannot be 0 or less than zero.", nameof(request.WebPrid));
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            _chartRepository.SetPartialChartStatus(request);
        }
        #region Dispose Methods
        /// <summary>
        /// Closes the authorization service that every method of this instance calls; nothing here
        /// reopens it.
        /// </summary>
        public void Dispose()
        {
            _basicAuthorizationService?.Close();
        }
        #endregion
    }
}
