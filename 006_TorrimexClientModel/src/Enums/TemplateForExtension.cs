/*
 * Extension methods on TemplateFor that list, or pick at random, standard template kinds. The
 * receiver value is never read, so any TemplateFor value gives the same results, and both random
 * pickers share one static Random.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Enums
{
    public static class TemplateForExtension
    {
        private static Random ran = new Random();

        public static List<TemplateFor> GetStandardTemplates(this TemplateFor template)
        {
            return new List<TemplateFor>() { TemplateFor.Collection, TemplateFor.Item, TemplateFor.Person, TemplateFor.Place };
        }

        public static TemplateFor GetRandomStandardTemplate(this TemplateFor template)
        {
            string[] items = new[] { TemplateFor.Collection.ToString(), TemplateFor.Item.ToString()
                , TemplateFor.Person.ToString(), TemplateFor.Place.ToString() };
            // ran.Next(4) yields 0 to 3, so each of the four kinds is equally likely, and
            // Enum.Parse turns the chosen name back into the same member.
            return (TemplateFor)Enum.Parse(typeof(TemplateFor), items[ran.Next(items.Length)]);
        }

        public static TemplateFor GetRandomStandardExtPropType(this TemplateFor template)
        {
            string[] items = new[] { TemplateFor.Collection.ToString(), TemplateFor.Item.ToString(), 
                TemplateFor.Person.ToString(), TemplateFor.Place.ToString(), TemplateFor.Task.ToString(), TemplateFor.Service.ToString()
            };
            // Six candidates here: Task and Service are added to the four standard kinds.
            return (TemplateFor)Enum.Parse(typeof(TemplateFor), items[ran.Next(items.Length)]);
        }
    }
}
