/*
 * Collects failures instead of throwing: each failed Assert check adds a message and checking goes
 * on, so every broken rule is reported together.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Utility.Validation
{
    /// <summary>
    /// Collects the messages of failed checks; valid while no message was added.
    /// </summary>
    public class ValidationResult
    {
        public List<ValidationMessages> messages { get; private set; } = new List<ValidationMessages>();

        public bool isValid
        {
            // Computed on each read from the message count, not stored.
            get { return messages.Count == 0; }
        }

        public void AddMessage(string message)
        {
            messages.Add(new ValidationMessages(message));
        }

        public void AssertArgumentTrue(bool value, string message = null)
        {
            // With the default null message a failure still counts: isValid turns false even
            // though the message text is null.
            if (!value) AddMessage(message);
        }

        public void AssertArgumentFalse(bool value, string message)
        {
            if (value) AddMessage(message);
        }

        public void AssertStateFalse(bool value, string message)
        {
            if (value) AddMessage(message);
        }

        public void AssertArgumentNotNull(object value, string message)
        {
            if (value == null) AddMessage(message);
        }

        public void AssertArgumentNotNullEmpty(string value, string message)
        {
            if (string.IsNullOrEmpty(value)) AddMessage(message);
        }

        public void AssertArgumentLength(string value, int minimum, int maximum, string message)
        {
            // Null counts as length 0 and text is trimmed first: "  ab " with minimum 2 and
            // maximum 5 passes, while null passes only when minimum is 0 or less.
            var length = value == null ? 0 : value.Trim().Length;
            if (length < minimum || length > maximum) AddMessage(message);
        }

        public void AssertArgumentMinimum(int value, int minimum, string message)
        {
            if (value < minimum) AddMessage(message);
        }

        public void AssertArgumentRange<T>(T value, T minimum, T maximum, string message) where T : IComparable<T>
        {
            // Both bounds are inclusive: 5 in 1..5 passes, 6 fails.
            if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0) AddMessage(message);
        }
    }
}
