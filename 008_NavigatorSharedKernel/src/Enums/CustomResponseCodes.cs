namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Codes start at 1; no member has the value 0. Values are explicit, so stored or sent codes
    /// stay stable when members are reordered.
    /// </summary>
    public enum CustomResponseCodes
    {
        AuthenticationFailed = 1,
        DuplicateResource = 2, // Trying to create entity that already exists.
        InvalidOrganisation = 3,
        InvalidUsername = 4,
        NotAuthorized = 5,
        SuccessCreated = 6,  // Entity was created successfully.
        NotFound = 7,  // Entity was not found
        OperationFailed = 8,
        MissingRequiredField = 9,
        InvalidReference = 10,
        InvalidOperation = 11,
        RegistrationFailed = 12,
        InvalidExtPropDataType = 13, // Extended Property Setting data type different to extended property template data type.
        ItemCannotChangeSkuProperty = 14, // Cannot change SKU of an existing item.
        IllegalDeleteAttempt = 15,
        IncorrectExtendedProperties = 16,
        FailedToResolveInventory = 17,
        OrderSkuLineAllocationError = 18, // Error occured during allocate.
        IncorrectOrderItem = 19, // Item returned from Pos is not of SKU on order.
        OrderSkuLineReceiveError = 20, // Error occured during recieve.
        CannotCompleteAllocatingOrder = 21,
        CannotDispatchOrder = 22, // Order not currently receiving.
        CannotReceiveOrder = 23,// Order not currently allocating.
        CannotCompleteOrder = 24,// Order not currently dispatching.
        CannotCancelOrder = 25,
        InvalidUploadMedia = 26,
        ErrorSavingMedia = 27,
        SkuAlreadyLinkedAsInnerSku = 28,
        SkuAlreadyLinkedAsOuterSku = 29,
        NoAvailableAgentLicenses = 30,
        InvalidGpsCoordinates = 31,
        TagNotAvailable = 32,
        ItemAlreadyInLocation = 33,
        ResourceNotFound = 34,
        CannotConnectAgentQueue = 35,
        InvalidValue = 36, // A custom value for the entity failed validation

        InventoryIsProcessing = 37,

        /// <summary>
        /// Must remain the highest code; new codes continue from 39.
        /// </summary>
        InvalidEventScope = 38                          // A Schedule  or task entity has an invalid scope id for the scope type.
    }
}
