/*
 * States of an item search, in order: created, in progress, completed.
 */
namespace Torrimex.Client.Model.Enums;
public enum ItemSearchState
{
    Created,
    InProgress,
    Completed
}
