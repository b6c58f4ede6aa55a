/*
 * FluentValidation base that also collects CustomResponseMessage codes, exposed through
 * IResponseMessenger. Subclasses add codes through the CreateResponseCode overloads, each of which
 * builds a message with ResponseCodeHelper.NewResponseCode, passing this validator. HasErrors
 * turns true once any code exists, and ClearResponseCodes empties the list.
 */
using FluentValidation;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.GlobalHelpers;
using Navigator.SharedKernel.Interfaces;
using Navigator.SharedKernel.OpcodeManager;
using System.Collections.Generic;
using System.Linq;

namespace Navigator.SharedKernel
{
    public abstract class TorrimexValidator<T> : AbstractValidator<T>, IResponseMessenger
    {
        private IList<CustomResponseMessage> _responseCodes;
        protected readonly ILogger _logger;
        /// <summary>
        /// Holds the list passed in, or a new empty list when null, so subclasses can use it
        /// without null checks.
        /// </summary>
        protected IList<T> _internalList;

        protected TorrimexValidator(ILogger logger, IList<T> internalList = null)
        {
            _responseCodes = new List<CustomResponseMessage>();
            _logger = logger;

            if (internalList != null)
            {
                _internalList = internalList;
            }
            else
            {
                _internalList = new List<T>();
            }
        }

        public bool HasErrors => _responseCodes?.Count > 0;

        protected void CreateResponseCode(T entity, CustomResponseCodes code, string field = null, string customMessage = null) 
        {
            this.CreateResponseCode(code, field, customMessage);
        }

        public void CreateResponseCode(CustomResponseCodes code)
        {
            _responseCodes.Add(ResponseCodeHelper.NewResponseCode(this, code, null, null));
        }

        public void CreateResponseCode(CustomResponseCodes code, string field, string customMessage = null) 
        {
            _responseCodes.Add(ResponseCodeHelper.NewResponseCode(this, code, field, customMessage));
        }


        #region IResponseMessenger

        public IList<CustomResponseMessage> GetResponseCodes()
        {
            // Returns the live list, not a copy, so changes made by a caller affect HasErrors.
            return _responseCodes;
        }

        public void ClearResponseCodes()
        {
            _responseCodes.Clear();
        }

        public void AddErrorCodes(IList<CustomResponseMessage> errorCodes)
        {
            // Builds a new list. A list taken earlier from GetResponseCodes keeps the old contents
            // and no longer tracks this validator's codes.
            _responseCodes = _responseCodes.Concat(errorCodes).ToList();
        }

        #endregion IResponseMessenger
    }
}
