/*
 * Validation attribute that fails on null, on values whose string form is empty or whitespace, and
 * on empty lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model
{
    /// <summary>
    /// 必须，用于标注在参数前,自动验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class RequiredAttribute : ValidationAttribute
    {
        /// <summary>
        /// The {0} is filled with the member name when the error message is formatted.
        /// </summary>
        public RequiredAttribute()
            : base("缺少{0}")
        {
        }

        public override bool IsValid(object value)
        {
            // An int always passes, because 0 prints as "0", so [Required] on an int cannot reject
            // 0.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return false;
            }

            // A list's ToString is its type name and is never blank, so this count check is what
            // rejects an empty list.
            if (value != null && value is IList)
            {
                if (((IList)value).Count == 0)
                {
                    return false;
                }
            }

            return true;
        }

    }

}
