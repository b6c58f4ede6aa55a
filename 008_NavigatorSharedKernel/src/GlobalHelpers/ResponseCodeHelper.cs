/*
 * Builds CustomResponseMessage values for response codes and renders them as text. The extension
 * overload on IResponseMessenger only forwards to the static overload. That overload uses the
 * caller's custom message when one is given, and otherwise picks a fixed message for the code.
 * GetFormatedMessage prints the code as its integer value, then the message and field; field
 * "Name" on DuplicateResource gives "Code <n>: the resource is a duplicate - Name".
 */
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Navigator.SharedKernel.OpcodeManager;

namespace Navigator.SharedKernel.GlobalHelpers
{
  public static class ResponseCodeHelper
  {
    #region GENERAL

    /// <summary>
    /// Format the message string from <see cref="CustomResponseMessage"/>
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static string GetFormatedMessage(CustomResponseMessage msg) =>
      $"Code {(int)msg.ErrorCode}: {msg.Message} - {msg.Field}";

    #endregion
    #region NEW-RESPONSE-CODE

    /// <summary>
    /// Generate new <see cref="CustomResponseMessage"/> from supplied code.
    /// Optional parameters, <paramref name="field"/> & <paramref name="customMessage"/>
    /// </summary>
    /// <param name="messenger"><see cref="IResponseMessenger"/></param>
    /// <param name="code"><see cref="CustomResponseCodes"/></param>
    /// <param name="field">Optional</param>
    /// <param name="customMessage">Optional</param>
    /// <returns></returns>
    public static CustomResponseMessage NewResponseCode(this IResponseMessenger messenger, CustomResponseCodes code, string field = null, string customMessage = null) =>
      NewResponseCode(code, field, customMessage);

    /// <summary>
    /// Generate <see cref="CustomResponseMessage"/> from supplied code.
    /// Optional parameters, <paramref name="field"/> & <paramref name="customMessage"/>
    /// </summary>
    /// <param name="code"><see cref="CustomResponseCodes"/></param>
    /// <param name="field">Optional</param>
    /// <param name="customMessage">Optional</param>
    /// <returns></returns>
    public static CustomResponseMessage NewResponseCode(CustomResponseCodes code, string field = null, string customMessage = null)
    {
      // Only a null or empty customMessage falls through to the fixed texts; a whitespace-only
      // message is used as given. The custom path keeps the caller's code unchanged and turns a
      // null field into an empty string.
      if (!string.IsNullOrEmpty(customMessage))
        return new CustomResponseMessage(code, customMessage, field ?? string.Empty);

      switch (code)
      {
        // In this first group of cases a null field is replaced with an empty string, so
        // GetFormatedMessage ends in "- " rather than printing a null.
        case CustomResponseCodes.AuthenticationFailed:
          return new CustomResponseMessage(code, "could not authenticate you", field ?? string.Empty);

        case CustomResponseCodes.DuplicateResource:
          return new CustomResponseMessage(code, "the resource is a duplicate", field ?? string.Empty);

        case CustomResponseCodes.InvalidOrganisation:
          return new CustomResponseMessage(code, "the Organisation does not exist or is a duplicate", field ?? string.Empty);

        case CustomResponseCodes.InvalidUsername:
          return new CustomResponseMessage(code, "the Username does not exist or is a duplicate", field ?? string.Empty);

        case CustomResponseCodes.NotAuthorized:
          return new CustomResponseMessage(code, "You are not authorized to use this service", field ?? string.Empty);

        // SuccessCreated is a success code, but it goes through the same path as the failure codes
        // and is built the same way.
        case CustomResponseCodes.SuccessCreated:
          return new CustomResponseMessage(code, "Resource successfully created", field ?? string.Empty);

        case CustomResponseCodes.NotFound:
          return new CustomResponseMessage(code, "the resource does not exist", field ?? string.Empty);

        case CustomResponseCodes.OperationFailed:
          return new CustomResponseMessage(code, "the operation did not complete successfully", field ?? string.Empty);

        case CustomResponseCodes.MissingRequiredField:
          return new CustomResponseMessage(code, "empty required field validation error occurred", field ?? string.Empty);

        case CustomResponseCodes.InvalidReference:
          return new CustomResponseMessage(code, "reference to non-existent foreign entity", field ?? string.Empty);

        case CustomResponseCodes.InvalidOperation:
          return new CustomResponseMessage(code, "attempt to perform illegal business logic operation", field ?? string.Empty);

        case CustomResponseCodes.RegistrationFailed:
          // This text tells the user to contact the vendor with the stacktrace, so it is meant to
          // reach the end user directly.
          return new CustomResponseMessage(code, "registration process failed. Please contact vendor with error stacktrace", field ?? string.Empty);

        case CustomResponseCodes.InvalidExtPropDataType:
          return new CustomResponseMessage(code, "extended property value does not match data type", field ?? string.Empty);

        case CustomResponseCodes.ItemCannotChangeSkuProperty:
          return new CustomResponseMessage(code, "sku level property can not be modified at item level", field ?? string.Empty);

        case CustomResponseCodes.IllegalDeleteAttempt:
          return new CustomResponseMessage(code, "attempt to delete entity that is used elsewhere. Ensure all references are deleted first", field ?? string.Empty);

        case CustomResponseCodes.IncorrectExtendedProperties:
          return new CustomResponseMessage(code, "template extended properties do not match the template being used", field ?? string.Empty);

        case CustomResponseCodes.FailedToResolveInventory:
          // This text tells the client to fetch a fresh item list from the server and retry.
          // Callers of this code are expected to send the current inventory list they hold.
          return new CustomResponseMessage(code, "Inventory can not be resolved as Items in supplied list does not match the Items in the server. Please try again with new list from Server", field ?? string.Empty);

        case CustomResponseCodes.OrderSkuLineAllocationError:
          // From here down the field is passed as given, so a null field stays null in the
          // message, unlike in the cases above.
          return new CustomResponseMessage(code, "Order Sku is invalid or cannot be over allocated" , field);

        case CustomResponseCodes.IncorrectOrderItem:
          return new CustomResponseMessage(code, "Scanned Item does not match the required order items" , field);

        case CustomResponseCodes.OrderSkuLineReceiveError:
          return new CustomResponseMessage(code, "Order Sku is invalid or canot be over received" , field);

        // These five transition codes share one template that names the target state: Allocated,
        // Dispatched, Received, Completed or Cancelled.
        case CustomResponseCodes.CannotCompleteAllocatingOrder:
          return new CustomResponseMessage(code, "current order state does not allow transition to Allocated" , field);

        case CustomResponseCodes.CannotDispatchOrder:
          return new CustomResponseMessage(code, "current order state does not allow transition to Dispatched" , field);

        case CustomResponseCodes.CannotReceiveOrder:
          return new CustomResponseMessage(code, "current order state does not allow transition to Received" , field);

        case CustomResponseCodes.CannotCompleteOrder:
          return new CustomResponseMessage(code, "current order state does not allow transition to Completed" , field);

        case CustomResponseCodes.CannotCancelOrder:
          return new CustomResponseMessage(code, "current order state does not allow transition to Cancelled" , field);

        case CustomResponseCodes.InvalidUploadMedia:
          return new CustomResponseMessage(code, "current upload is not a legal media upload" , field);

        case CustomResponseCodes.ErrorSavingMedia:
          return new CustomResponseMessage(code, "error saving media" , field);

        // A quota failure when creating an agent of the selected type; the text points the user at
        // their license quota.
        case CustomResponseCodes.NoAvailableAgentLicenses:
          return new CustomResponseMessage(code, "can not create agent for your selected type, please check license quota" , field);

        case CustomResponseCodes.InvalidGpsCoordinates:
          return new CustomResponseMessage(code, "Invalid latitude or longitude, please check input geocoordinates list" , field);

        case CustomResponseCodes.TagNotAvailable:
          return new CustomResponseMessage(code, "Tag already in use" , field);

        case CustomResponseCodes.ItemAlreadyInLocation:
          return new CustomResponseMessage(code, "illegal movement, item already in move location" , field);

        // ResourceNotFound is a separate code from NotFound and has its own wording, so callers
        // choose between them by code, not by message.
        case CustomResponseCodes.ResourceNotFound:
          return new CustomResponseMessage(code, "Unable to get existing resource from server" , field);

        case CustomResponseCodes.CannotConnectAgentQueue:
          return new CustomResponseMessage(code, "Unable to Register Callback Queue for the Agent, contact System Administrator" , field);

        case CustomResponseCodes.InvalidValue:
          return new CustomResponseMessage(code, "Invalid value" , field);

        case CustomResponseCodes.InventoryIsProcessing:
          return new CustomResponseMessage(code, "Inventory is currently being processed. Please try again later." , field);

        // InvalidEventScope reuses the "Invalid value" text of InvalidValue, so only the code, not
        // the message, tells these two apart.
        case CustomResponseCodes.InvalidEventScope:
          return new CustomResponseMessage(code, "Invalid value" , field);

        default:
          // Any code without a case here is replaced by the enum's default value, so the caller's
          // original code is lost and only "unknown api state" remains.
          return new CustomResponseMessage(default(CustomResponseCodes), "unknown api state", field ?? string.Empty);
      }
    }
    #endregion
  }
}
