/*
 * Validation attribute that rejects a list with more than UpperBound items, or any other value
 * whose string form encodes to more than UpperBound bytes.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model
{
    /// <summary>
    /// 最大允许长度或数量，用于标注在参数前,自动验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class MaxLengthAttribute : ValidationAttribute
    {
        protected int UpperBound { get; private set; }

        /// <summary>
        /// The doubled braces survive string.Format as {0}, so for 100 the message ends in 100.
        /// That keeps {0} free for the member name at validation time.
        /// </summary>
        public MaxLengthAttribute(int upperBound)
            : base(string.Format("{{0}}字段超过最大允许长度或数量{0}", upperBound))
        {
            UpperBound = upperBound;
        }

        public override bool IsValid(object value)
        {
            if (value != null && value is IList)
            {
                if (((IList)value).Count > UpperBound)
                {
                    return false;
                }
            }
            else if (value != null && System.Text.Encoding.Default.GetBytes(value.ToString()).Length > UpperBound)
            {
                return false;
            }

            // Null passes.
            return true;
        }
    }
}
