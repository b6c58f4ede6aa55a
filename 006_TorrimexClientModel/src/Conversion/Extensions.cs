/*
 * Converts order read DTOs into their update forms, and reconciles an entity's stored child lists
 * (tags, media, extended properties, permissions) against an incoming list. Each reconcile method
 * marks stored entries with a tracking state instead of removing them. Each one makes the same
 * three passes over the current list. Entries whose key appears in the new list and are not
 * already Deleted are overwritten and marked Modified; entries whose key is absent are marked
 * Deleted; keys not yet present are appended as Added, linked to the owning entity. The current
 * list is changed in place and also returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Authentication;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Conversion
{
    /// <summary>
    /// Static extension methods grouped into two regions. The first builds update DTOs from read
    /// DTOs, and the second holds the list reconciliation helpers, which all share the Modified,
    /// Deleted and Added marking pattern.
    /// </summary>
    public static class Extensions
    {
        #region Convert DTO's

        /// <summary>
        /// Builds the update form of an order SKU line. The read DTO's Id becomes SkuId, while its
        /// OrderSkuId is carried over unchanged. Each extended property is copied field by field
        /// into a new OrderSkuExtendedPropertyDto rather than reused.
        /// </summary>
        public static UpdateOrderSkuDto ToUpdateOrderSkuDto(this ReadOrderSkuDto dto)
        {
            // RequiredCount goes through an explicit int cast here, so the update DTO holds an int
            // whatever numeric type the read DTO exposes.
            var upDto = new UpdateOrderSkuDto()
                        {
                            OrderSkuId = dto.OrderSkuId,
                            SkuId = dto.Id,
                            RequiredCount = (int)dto.RequiredCount,
                            PickSequence = dto.PickSequence,
                            PackSequence = dto.PackSequence
                        };

            // With no extended properties on the source, the update DTO is returned with its
            // ExtendedProperties collection left as the constructor made it.
            if (dto.ExtendedProperties == null) return upDto;
            // ToList takes a snapshot of the source sequence so that List.ForEach can be used.
            // Every source property becomes one new OrderSkuExtendedPropertyDto, keeping its own
            // Id and ExtendedPropertyId.
            dto.ExtendedProperties.ToList().ForEach(p => upDto.ExtendedProperties.Add(new OrderSkuExtendedPropertyDto()
                                                                                       {
                                                                                           ExtendedPropertyId = p.ExtendedPropertyId,
                                                                                           Name = p.Name,
                                                                                           Operator = p.Operator,
                                                                                           DataType = p.DataType,
                                                                                           Value = p.Value,
                                                                                           Id = p.Id,
                                                                                       }));
            return upDto;
        }

        /// <summary>
        /// Only the item id and the two sequence numbers are carried into the update DTO; no other
        /// field of the read DTO is copied.
        /// </summary>
        public static UpdateOrderUniqueItemDto ToUpdateOrderItemDto(this ReadOrderItemDto dto)
        {
            return new UpdateOrderUniqueItemDto()
                   {
                       ItemId = dto.Id,
                       PickSequence = dto.PickSequence,
                       PackSequence = dto.PackSequence,
                   };
        }

        #endregion

        #region Conversion Helpers

        /// <summary>
        /// Reconciles stored tags against incoming write DTOs, matching on TagNumber. For example,
        /// stored {A, B} and incoming {A, C} give A marked Modified, B marked Deleted and a new C
        /// marked Added, so the list ends with three entries.
        /// </summary>
        public static IList<TagDetailDto> UpdateTagList(this IList<TagDetailDto> currList,
                                                        IList<WriteTagDto> newList,
                                                        EntityDtoBase forreignEntity)
        {
            // Only matched tags that are not already Deleted are updated. A stored tag that is
            // Deleted and whose number comes back in the new list is skipped here, is not in the
            // deletion set, and is not re-added, so it stays Deleted.
            var resultList = currList
                             .Where(p => newList.Select(p1 => p1.TagNumber)
                                                .Contains(p.TagNumber) && p.DbState != TrackingState.Deleted)
                             .ToList();
            // If two stored tags share a TagNumber, both are overwritten from the first incoming
            // tag with that number.
            foreach (var prop in resultList)
            {
                var fromList = newList
                               .FirstOrDefault(p => p.TagNumber == prop.TagNumber);
                // The Where filter above already guarantees a match, so this guard only matters if
                // newList changes between the two queries.
                if (fromList == null) continue;
                prop.TagNumber = fromList.TagNumber;
                prop.TagType = fromList.TagType;
                prop.DbState = TrackingState.Modified;
            }

            // Every stored tag whose number is missing from the new list is marked Deleted,
            // including ones already Deleted. An empty new list therefore marks every stored tag
            // Deleted.
            var forDeletion = currList
                              .Where(p => !newList.Select(p1 => p1.TagNumber)
                                                  .Contains(p.TagNumber))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // This list is built with ToList before any Add, so appending to currList below cannot
            // change which tags are picked. It compares against all stored numbers, Deleted ones
            // included. Two incoming tags with the same new number are both added.
            var forAdding = newList
                            .Where(p => !currList.Select(p1 => p1.TagNumber)
                                                 .Contains(p.TagNumber))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // Each added tag gets a fresh Guid. Only the foreign key
                                  // matching the owner's runtime type (item, place or person) is
                                  // set; the other two are null, and all three are null for any
                                  // other owner type.
                                  currList.Add(new TagDetailDto()
                                               {
                                                   Id = Guid.NewGuid(),
                                                   TagNumber = prop.TagNumber,
                                                   TagType = prop.TagType,
                                                   DbState = TrackingState.Added,
                                                   ItemDetailDtoId = forreignEntity is ItemDetailDto
                                                                         ? forreignEntity.Id
                                                                         : (Guid?)null,
                                                   PlaceDetailDtoId = forreignEntity is PlaceDetailDto
                                                                          ? forreignEntity.Id
                                                                          : (Guid?)null,
                                                   PersonDetailDtoId = forreignEntity is PersonDetailDto
                                                                           ? forreignEntity.Id
                                                                           : (Guid?)null,
                                               });
                              });
            // The same list instance that was passed in is returned, now holding the appended
            // tags.
            return currList;
        }
        /// <summary>
        /// Same reconciliation as the write-DTO overload above, keyed on TagNumber with the same
        /// three passes. Here the incoming entries are TagDetailDto, and only their number and type
        /// are copied; their own Id is replaced by a fresh Guid when a tag is added.
        /// </summary>
        public static IList<TagDetailDto> UpdateTagList(this IList<TagDetailDto> currList,
                                                        IList<TagDetailDto> newList,
                                                        EntityDtoBase forreignEntity)
        {
            var resultList = currList
                             .Where(p => newList.Select(p1 => p1.TagNumber)
                                                .Contains(p.TagNumber) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                var fromList = newList
                               .FirstOrDefault(p => p.TagNumber == prop.TagNumber);
                if (fromList == null) continue;
                prop.TagNumber = fromList.TagNumber;
                prop.TagType = fromList.TagType;
                prop.DbState = TrackingState.Modified;
            }

            var forDeletion = currList
                              .Where(p => !newList.Select(p1 => p1.TagNumber)
                                                  .Contains(p.TagNumber))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            var forAdding = newList
                            .Where(p => !currList.Select(p1 => p1.TagNumber)
                                                 .Contains(p.TagNumber))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  currList.Add(new TagDetailDto()
                                               {
                                                   Id = Guid.NewGuid(),
                                                   TagNumber = prop.TagNumber,
                                                   TagType = prop.TagType,
                                                   DbState = TrackingState.Added,
                                                   ItemDetailDtoId = forreignEntity is ItemDetailDto
                                                                         ? forreignEntity.Id
                                                                         : (Guid?)null,
                                                   PlaceDetailDtoId = forreignEntity is PlaceDetailDto
                                                                          ? forreignEntity.Id
                                                                          : (Guid?)null,
                                                   PersonDetailDtoId = forreignEntity is PersonDetailDto
                                                                           ? forreignEntity.Id
                                                                           : (Guid?)null,
                                               });
                              });
            return currList;
        }

        /// <summary>
        /// Reconciles stored media against incoming media, matching on Id rather than on any
        /// content field. Updated entries take every descriptive field from the incoming entry. New
        /// entries keep the incoming Id instead of getting a fresh one.
        /// </summary>
        public static IList<ReadMediaDto> UpdateMedia(this IList<ReadMediaDto> currMedia,
                                                      IList<ReadMediaDto> newMedia,
                                                      EntityDtoBase forreignEntity)
        {
            // As with tags, a stored media entry already marked Deleted is left untouched even if
            // its Id reappears.
            var resultList = currMedia
                             .Where(p => newMedia.Select(p1 => p1.Id)
                                                 .Contains(p.Id) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                // The Guid.Empty test means a stored entry with an empty Id is never matched. Such
                // an entry appears in neither the deletion nor the adding set when an incoming
                // entry also has an empty Id, so it stays as it was.
                var fromList = newMedia
                               .FirstOrDefault(p => p.Id == prop.Id && p.Id != Guid.Empty);
                if (fromList == null) continue;
                prop.IsPrimaryImage = fromList.IsPrimaryImage;
                prop.MediaType = fromList.MediaType;
                prop.MediaUrl = fromList.MediaUrl;
                prop.ThumbnailUrl = fromList.ThumbnailUrl;
                prop.UserDescription = fromList.UserDescription;
                prop.FriendlyFileName = fromList.FriendlyFileName;
                prop.DbState = TrackingState.Modified;
            }

            // A stored entry is marked Deleted whenever its Id is missing from the incoming media,
            // whatever its current state.
            var forDeletion = currMedia
                              .Where(p => !newMedia.Select(p1 => p1.Id)
                                                   .Contains(p.Id))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // The adding set is materialised before any Add, so the loop below cannot change it.
            // An incoming entry is added only when no stored entry, Deleted or not, has its Id.
            var forAdding = newMedia
                            .Where(p => !currMedia.Select(p1 => p1.Id)
                                                  .Contains(p.Id))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // The new entry copies the incoming fields and the incoming Id
                                  // into a fresh ReadMediaDto instead of adding the incoming
                                  // object itself.
                                  var item = new ReadMediaDto()
                                             {
                                                 DbState = TrackingState.Added,
                                                 FriendlyFileName = prop.FriendlyFileName,
                                                 Id = prop.Id,
                                                 IsPrimaryImage = prop.IsPrimaryImage,
                                                 MediaType = prop.MediaType,
                                                 MediaUrl = prop.MediaUrl,
                                                 ThumbnailUrl = prop.ThumbnailUrl,
                                                 UserDescription = prop.UserDescription
                                             };
                                  // Only one owner link is set, chosen by the owner's runtime type
                                  // in the order place, person, SKU. For any other owner type no
                                  // link is assigned here.
                                  if (forreignEntity is PlaceDetailDto)
                                      item.PlaceDetailDtoId = forreignEntity.Id;
                                  else if (forreignEntity is PersonDetailDto)
                                      item.PersonDetailDtoId = forreignEntity.Id;
                                  else if (forreignEntity is SkuDetailDto)
                                      item.SkuDetailDtoId = forreignEntity.Id;

                                  currMedia.Add(item);
                              });
            // Returns the same list instance that was passed in.
            return currMedia;
        }
        /// <summary>
        /// Item-media variant of the media reconciliation. It also carries IsSkuMedia on update and
        /// on add, and always links new entries to the owner through ItemDetailDtoId, whatever the
        /// owner's type.
        /// </summary>
        public static IList<ReadItemMediaDto> UpdateMedia(this IList<ReadItemMediaDto> currMedia,
                                                          IList<ReadItemMediaDto> newMedia,
                                                          EntityDtoBase forreignEntity)
        {
            var resultList = currMedia
                             .Where(p => newMedia.Select(p1 => p1.Id)
                                                 .Contains(p.Id) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                var fromList = newMedia
                               .FirstOrDefault(p => p.Id == prop.Id && p.Id != Guid.Empty);
                if (fromList == null) continue;
                prop.IsPrimaryImage = fromList.IsPrimaryImage;
                prop.MediaType = fromList.MediaType;
                prop.MediaUrl = fromList.MediaUrl;
                prop.ThumbnailUrl = fromList.ThumbnailUrl;
                prop.UserDescription = fromList.UserDescription;
                prop.FriendlyFileName = fromList.FriendlyFileName;
                prop.IsSkuMedia = fromList.IsSkuMedia;
                prop.DbState = TrackingState.Modified;
            }

            var forDeletion = currMedia
                              .Where(p => !newMedia.Select(p1 => p1.Id)
                                                   .Contains(p.Id))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // New media is recognised by an Id absent from the stored list. A SKU media entry is
            // still matched on its incoming Id here, even though a fresh Id is given to it below.
            var forAdding = newMedia
                            .Where(p => !currMedia.Select(p1 => p1.Id)
                                                  .Contains(p.Id))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // With IsSkuMedia true, the stored copy gets a new Guid. On a
                                  // later call the same incoming SKU media then has an Id absent
                                  // from the stored list, so it is added again, and the stored
                                  // copy's Id is absent from the incoming list, so that copy is
                                  // marked Deleted.
                                  currMedia.Add(new ReadItemMediaDto()
                                                {
                                                    DbState = TrackingState.Added,
                                                    FriendlyFileName = prop.FriendlyFileName,
                                                    //If the media is for the Sku then generate new Id otherwise keep the media's own Id
                                                    Id = prop.IsSkuMedia ? Guid.NewGuid() : prop.Id,
                                                    IsPrimaryImage = prop.IsPrimaryImage,
                                                    MediaType = prop.MediaType,
                                                    MediaUrl = prop.MediaUrl,
                                                    ThumbnailUrl = prop.ThumbnailUrl,
                                                    UserDescription = prop.UserDescription,
                                                    ItemDetailDtoId = forreignEntity.Id,
                                                    IsSkuMedia = prop.IsSkuMedia
                                                });
                              });
            // Returns the same list instance that was passed in.
            return currMedia;
        }

        /// <summary>
        /// Reconciles stored extended properties against incoming read DTOs, matching on
        /// ExtendedPropertyId. For matched properties it also reconciles their EpOptions, so
        /// changes can happen at two levels in one call.
        /// </summary>
        public static IList<ReadEntityExtendedPropertyDto> UpdateExtendedProperties(
            this IList<ReadEntityExtendedPropertyDto> currProps,
            IList<ReadEntityExtendedPropertyDto> newProps, EntityDtoBase forreignEntity)
        {
            // Matched properties already marked Deleted are skipped, both for field updates and
            // for option reconciliation.
            var resultList = currProps
                             .Where(p => newProps.Select(p1 => p1.ExtendedPropertyId)
                                                 .Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                // Only the name, the value and the required flag are refreshed on a matched
                // property; its data type, grouping and order stay as stored.
                var updateProp = newProps.FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                if (updateProp == null) continue;
                prop.ExtendedPropertyName = updateProp.ExtendedPropertyName;
                prop.Value = updateProp.Value;
                prop.TemplateExtendedPropertyIsRequired = updateProp.TemplateExtendedPropertyIsRequired;

                prop.DbState = TrackingState.Modified;
                // An option is identified by its UserDefinedId and Value pair. Changing only the
                // Value of an option therefore marks the old option Deleted and adds a new one.
                // Removed options stay in the list with state Deleted.
                var forEpOptionsRemoval = prop.EpOptions
                                              .Where(p => !updateProp.EpOptions.Any(
                                                  p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value)))
                                              .ToList();
                forEpOptionsRemoval.ForEach(op => op.DbState = TrackingState.Deleted);
                // This comparison runs against all stored options, Deleted ones included, so an
                // incoming option equal to one marked Deleted just above is not added again.
                var forAddingOptions = updateProp.EpOptions
                                                 .Where(p => !prop.EpOptions.Any(
                                                     p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value))).ToList();
                // New options are linked to prop.Id, the Id of the stored property they are added
                // to.
                forAddingOptions.ForEach(op => prop.EpOptions.Add(new EpOptionsDto()
                                                                  {
                                                                      DbState = TrackingState.Added,
                                                                      Id = Guid.NewGuid(),
                                                                      UserDefinedId = op.UserDefinedId,
                                                                      Value = op.Value,
                                                                      ReadEntityExtendedPropertyDtoId = prop.Id
                                                                  }));
            }

            // Every stored property whose ExtendedPropertyId is absent from the incoming list is
            // marked Deleted. An empty incoming list marks all of them Deleted.
            var forDeletion = currProps
                              .Where(p => !newProps.Select(p1 => p1.ExtendedPropertyId)
                                                   .Contains(p.ExtendedPropertyId))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // Built with ToList before the loop appends anything. A property is added only when no
            // stored property, Deleted or not, has its ExtendedPropertyId.
            var forAdding = newProps
                            .Where(p => !currProps.Select(p1 => p1.ExtendedPropertyId)
                                                  .Contains(p.ExtendedPropertyId))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // A new stored property gets a fresh Id but takes the incoming
                                  // EpOptions collection as is, without new option Ids. Only the
                                  // collection, place or person link matching the owner's type is
                                  // set; the others are null.
                                  currProps.Add(new ReadEntityExtendedPropertyDto()
                                                {
                                                    DbState = TrackingState.Added,
                                                    EpOptions = prop.EpOptions,
                                                    ExtendedPropertyDataType = prop.ExtendedPropertyDataType,
                                                    ExtendedPropertyDescription = prop.ExtendedPropertyDescription,
                                                    ExtendedPropertyId = prop.ExtendedPropertyId,
                                                    ExtendedPropertyName = prop.ExtendedPropertyName,
                                                    Id = Guid.NewGuid(),
                                                    TemplateExtendedPropertyIsRequired = prop.TemplateExtendedPropertyIsRequired,
                                                    Grouping = prop.Grouping,
                                                    OrderNo = prop.OrderNo,
                                                    TemplateType = prop.TemplateType,
                                                    Value = prop.Value,
                                                    CollectionDetailDtoId = forreignEntity is CollectionDetailDto ? forreignEntity.Id : (Guid?)null,
                                                    PlaceDetailDtoId = forreignEntity is PlaceDetailDto ? forreignEntity.Id : (Guid?)null,
                                                    PersonDetailDtoId =  forreignEntity is PersonDetailDto ? forreignEntity.Id : (Guid?)null
                                                });
                              });
            return currProps;
        }

        /// <summary>
        /// Write-DTO variant of the extended-property reconciliation. Matched properties only take
        /// the new Value, and options are not reconciled at all.
        /// </summary>
        public static IList<ReadEntityExtendedPropertyDto> UpdateExtendedProperties(
            this IList<ReadEntityExtendedPropertyDto> currProps,
            IList<WriteEntityExtendedPropertyDto> newProps, EntityDtoBase forreignEntity)
        {
            var resultList = currProps
                             .Where(p => newProps.Select(p1 => p1.ExtendedPropertyId)
                                                 .Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                // The Where filter above already ensures a match, so this guard is only reached if
                // the incoming list changes between queries.
                var fromList = newProps
                               .FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                if (fromList == null) continue;
                prop.Value = fromList.Value;
                prop.DbState = TrackingState.Modified;
            }

            // Every stored property missing from the incoming list is marked Deleted, regardless
            // of its current state.
            var forDeletion = currProps
                              .Where(p => !newProps.Select(p1 => p1.ExtendedPropertyId)
                                                   .Contains(p.ExtendedPropertyId))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // Collected before any Add. Duplicate ExtendedPropertyIds in the incoming list are
            // each added as separate entries.
            var forAdding = newProps
                            .Where(p => !currProps.Select(p1 => p1.ExtendedPropertyId)
                                                  .Contains(p.ExtendedPropertyId))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // New entries carry only the Id, the property id, the value, the
                                  // state and the owner link. Name, data type, options and other
                                  // descriptive fields are left unset because the write DTO is the
                                  // only source.
                                  currProps.Add(new ReadEntityExtendedPropertyDto()
                                                {
                                                    Id = Guid.NewGuid(),
                                                    ExtendedPropertyId = prop.ExtendedPropertyId,
                                                    Value = prop.Value,
                                                    DbState = TrackingState.Added,
                                                    CollectionDetailDtoId = forreignEntity is CollectionDetailDto ?  forreignEntity.Id : (Guid?)null,
                                                    PlaceDetailDtoId = forreignEntity is PlaceDetailDto ? forreignEntity.Id : (Guid?)null,
                                                    PersonDetailDtoId =  forreignEntity is PersonDetailDto ? forreignEntity.Id : (Guid?)null
                                                });
                              });
            return currProps;
        }

        /// <summary>
        /// Reconciles a user's stored permissions with a map from module name to permission level.
        /// The method changes currUser.Permissions directly and returns that same list. Dictionary
        /// keys are unique, so each module appears at most once among the incoming entries.
        /// </summary>
        public static IList<Permission> UpdateUserPermissions(this AuthenticatedUser currUser,
                                                              Dictionary<string, int> newList)
        {
            // The user's own list is used rather than a copy, so every state change and every Add
            // below is visible on currUser.
            var currList = currUser.Permissions;
            var resultList = currList
                             .Where(p => newList.Select(p1 => p1.Key)
                                                .Contains(p.ModuleName) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                // FirstOrDefault on a dictionary yields a default KeyValuePair, with a null key
                // and a zero level, when no key matches. The result is checked with IsDefault
                // before it is used.
                var fromList = newList.FirstOrDefault(p => p.Key == prop.ModuleName);
                if (fromList.IsDefault()) continue;
                prop.PermissionLevel = fromList.Value;
                prop.DbState = TrackingState.Modified;
            }

            // Any stored permission whose module is missing from the map is marked Deleted,
            // including ones already Deleted.
            var forDeletion = currList
                              .Where(p => !newList.Select(p1 => p1.Key)
                                                  .Contains(p.ModuleName))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            // Compares against every stored module name, Deleted ones included. A module whose
            // stored permission is Deleted is therefore neither updated nor re-added when it
            // reappears in the map.
            var forAdding = newList
                            .Where(p => !currList.Select(p1 => p1.ModuleName)
                                                 .Contains(p.Key))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // New permissions get a fresh Guid and are linked to the user
                                  // through AuthenticatedUserId; no agent link is set.
                                  currList.Add(new Permission()
                                               {
                                                   Id = Guid.NewGuid(),
                                                   ModuleName = prop.Key,
                                                   PermissionLevel = prop.Value,
                                                   DbState = TrackingState.Added,
                                                   AuthenticatedUserId = currUser.Id
                                               });
                              });
            return currList;
        }

        /// <summary>
        /// Agent counterpart of UpdateUserPermissions with the same three passes over
        /// currAgent.Permissions. The only difference is that added permissions are linked through
        /// AuthenticatedAgentId instead of AuthenticatedUserId.
        /// </summary>
        public static IList<Permission> UpdateAgentPermissions(this AuthenticatedAgent currAgent,
                                                               Dictionary<string, int> newList)
        {
            var currList = currAgent.Permissions;
            var resultList = currList
                             .Where(p => newList.Select(p1 => p1.Key)
                                                .Contains(p.ModuleName) && p.DbState != TrackingState.Deleted)
                             .ToList();
            foreach (var prop in resultList)
            {
                var fromList = newList.FirstOrDefault(p => p.Key == prop.ModuleName);
                // As in the user variant, a default pair from FirstOrDefault is screened out by
                // IsDefault before its Value is used.
                if (fromList.IsDefault()) continue;
                prop.PermissionLevel = fromList.Value;
                prop.DbState = TrackingState.Modified;
            }

            var forDeletion = currList
                              .Where(p => !newList.Select(p1 => p1.Key)
                                                  .Contains(p.ModuleName))
                              .ToList();
            forDeletion.ForEach(prop => { prop.DbState = TrackingState.Deleted; });

            var forAdding = newList
                            .Where(p => !currList.Select(p1 => p1.ModuleName)
                                                 .Contains(p.Key))
                            .ToList();
            forAdding.ForEach(prop =>
                              {
                                  // For example, a map of {"Orders": 2} against stored {"Orders":
                                  // 1, "Places": 3} sets Orders to level 2 and Modified, marks
                                  // Places Deleted, and adds nothing here.
                                  currList.Add(new Permission()
                                               {
                                                   Id = Guid.NewGuid(),
                                                   ModuleName = prop.Key,
                                                   PermissionLevel = prop.Value,
                                                   DbState = TrackingState.Added,
                                                   AuthenticatedAgentId = currAgent.Id
                                               });
                              });
            return currList;
        }

        #endregion
    }
}
