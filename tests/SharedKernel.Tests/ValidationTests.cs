/*
 * Tests TorrimexValidator, which records response codes alongside FluentValidation failures. It
 * also tests ResponseCodeHelper, which builds and formats those codes. PlaceValidator records a
 * MissingRequiredField code and a failure when Name is empty, which gives the tests a known
 * invalid case and a known valid case.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Navigator.SharedKernel;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.GlobalHelpers;
using Navigator.SharedKernel.OpcodeManager;
using Xunit;

namespace SharedKernel.Tests
{
    public class ValidationTests
    {
        public class Place
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The base class takes a logger and keeps the list of response codes that HasErrors and
        /// GetResponseCodes read.
        /// </summary>
        private class PlaceValidator : TorrimexValidator<Place>
        {
            public PlaceValidator() : base(new TestLogger())
            {
                RuleFor(p => p.Name).Custom((name, context) =>
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        // Both calls are needed. CreateResponseCode fills the validator's code
                        // list, while AddFailure is what makes the FluentValidation result
                        // invalid.
                        CreateResponseCode(CustomResponseCodes.MissingRequiredField, nameof(Place.Name));
                        context.AddFailure(nameof(Place.Name), "required");
                    }
                });
            }
        }

        [Fact]
        public void FailedRuleGivesResponseMessage()
        {
            var validator = new PlaceValidator();

            var result = validator.Validate(new Place());

            Assert.False(result.IsValid);
            Assert.True(validator.HasErrors);
            var message = Assert.Single(validator.GetResponseCodes());
            // ToString gives the code name, the field in parentheses and the text.
            // GetFormatedMessage gives the numeric code value, the text and the field after a
            // dash.
            Assert.Equal("MissingRequiredField (Name) => empty required field validation error occurred", message.ToString());
            Assert.Equal("Code 9: empty required field validation error occurred - Name", ResponseCodeHelper.GetFormatedMessage(message));
        }

        [Fact]
        public void ValidEntityGivesNoMessage()
        {
            var validator = new PlaceValidator();

            Assert.True(validator.Validate(new Place { Name = "Dock 1" }).IsValid);
            // A valid entity records no code, so HasErrors stays false.
            Assert.False(validator.HasErrors);
        }

        [Fact]
        public void CustomTextWinsAndUnknownCodeFallsBack()
        {
            // Explicit text replaces the default message, and a null field becomes an empty
            // string.
            var custom = ResponseCodeHelper.NewResponseCode(CustomResponseCodes.NotFound, null, "no such order");
            // A value not defined in the enum falls back to the default code with the text
            // "unknown api state".
            var unknown = ResponseCodeHelper.NewResponseCode((CustomResponseCodes)9999, "F");

            Assert.Equal("no such order", custom.Message);
            Assert.Equal("", custom.Field);
            Assert.Equal(default(CustomResponseCodes), unknown.ErrorCode);
            Assert.Equal("unknown api state", unknown.Message);
        }

        [Fact]
        public void CodesAreAddedAndCleared()
        {
            var validator = new PlaceValidator();
            // CreateResponseCode can also be called from outside a rule. Codes from AddErrorCodes
            // are appended after it in the order given, and ClearResponseCodes empties the list.
            validator.CreateResponseCode(CustomResponseCodes.NotFound);

            validator.AddErrorCodes(new List<CustomResponseMessage> { new CustomResponseMessage(CustomResponseCodes.InvalidValue, "bad") });

            Assert.Equal(new[] { CustomResponseCodes.NotFound, CustomResponseCodes.InvalidValue }, validator.GetResponseCodes().Select(c => c.ErrorCode));
            validator.ClearResponseCodes();
            Assert.False(validator.HasErrors);
        }
    }
}
