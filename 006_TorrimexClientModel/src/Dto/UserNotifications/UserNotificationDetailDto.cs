/*
 * Detail view of a notification; it adds nothing to the summary shape.
 */
namespace Torrimex.Client.Model.Dto.UserNotifications
{
    public class UserNotificationDetailDto : UserNotificationSummaryDto
    {
        public UserNotificationDetailDto()
        {
            
        }
    }
}
