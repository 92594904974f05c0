/*
 * Validation attribute that accepts a value only if it matches one of a fixed set of strings,
 * ignoring case. In multi-value mode, every ^-separated part must match. Null or blank values
 * pass, so pair it with Required when a value is mandatory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SellaTix.Model
{
    /// <summary>
    /// 有效值，用于标注在参数前,自动验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class ValidAttribute : ValidationAttribute
    {
        protected IList<string> ValidValue { get; private set; }

        protected bool IsSingleValue { get; private set; }
        /// <summary>
        /// After the member name fills [{0}], the doubled braces leave a literal {0} in the final
        /// message.
        /// </summary>
        public ValidAttribute(string[] validArray, bool singleValue = true)
            : base("字段[{0}]=[{{0}}]不是有效值")
        {
            ValidValue = new List<string>();
            IsSingleValue = singleValue;
            // The strings are copied into a new list, so later changes to the array do not change
            // validation.
            foreach (string item in validArray)
            {
                ValidValue.Add(item);
            }


        }
        public override bool IsValid(object value)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return true;
            }
            if (IsSingleValue)
            {
                // With AUTH, CANCEL and CHECK, "auth" passes and "authx" fails.
                return ValidValue.ToList().Find(c => c.Equals(value.ToString(), StringComparison.OrdinalIgnoreCase)) != null;
            }

            // With values AUTH and CANCEL, "auth^cancel" passes, but "auth^" fails because its
            // trailing empty part matches nothing.
            string[] valueArray = value.ToString().Split('^'); //值可能包含多个,用^分开
            foreach (var item in valueArray)
            {
                if (ValidValue.ToList().Find(c => c.Equals(item, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
