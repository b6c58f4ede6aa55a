/*
 * Converts cache request types to and from strings and writes state or position changes into a
 * local item detail object, mutating it in place.
 */
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Repo.Offline {
    public static class OfflineItemRepoExtensions {
        public static string AsString(this ItemCacheRequestTypes type) {
            return type.ToString();
        }

        public static ItemCacheRequestTypes ToItemRequestType(this string str) {
            // Parsing is case-sensitive and does not throw: any unparseable text becomes Invalid,
            // while numeric text such as "5" parses even without a matching named value.
            if(System.Enum.TryParse(str, out ItemCacheRequestTypes value)) {
                return value;
            } else {
                return ItemCacheRequestTypes.Invalid;
            }
        }

        /// <summary>
        /// Sets the item's state in the local copy.
        /// </summary>
        public static void UpdateItemState(this ItemDetailDto item, ItemStateType state) {
            item.State = state;
        }

        /// <summary>
        /// Sets the item's position in the local copy.
        /// </summary>
        public static void UpdateItemGeoCoordinates(this ItemDetailDto item, UpdateItemGeoCoordinatesDto updateDto) {
            // Both coordinates are copied together, so the item never keeps one old and one new
            // value.
            item.Latitude = updateDto.Latitude;
            item.Longitude = updateDto.Longitude;
        }
    }
}
