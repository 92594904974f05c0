/*
 * Assigns consecutive logistics numbers to a list of print bills from a user-supplied start number
 * and returns the number that would follow the last bill. GetLogisticsNo guards against an empty
 * list, and a dispatcher picks a rule by carrier code. The rules are 13-character EMS numbers with
 * a recomputed mod-11 check digit, 12-digit SF numbers whose last digit is derived from the
 * others, a ZJS rule that increments the leading digits and cycles the last one, or a generic
 * count along the trailing digit run. Each rule writes LogistBillCode on the bills in list order,
 * and errors reach the caller wrapped in one exception.
 */
using SellaTix.Interface;
using SellaTix.Model.ExpressPrint;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SellaTix.BLL.ExpressPrint
{
    /// <summary>
    /// 单据物流单号生成BLL
    /// </summary>
    public class LogisticsNoBLL : IBLL
    {
        /// <summary>
        /// 单据物流单号
        /// </summary>
        /// <param name="billData">快递打印系统 订单的数据</param>
        /// <param name="param">请求参数</param>
        /// <returns></returns>
        public string GetLogisticsNo(List<PrintData> billData, ExpressParam param)
        {
            string logisticsNo = string.Empty;
            // A null or empty list returns an empty string before param is read, so no rule runs
            // and no bill is touched; every rule below can therefore assume at least one bill.
            if ((billData == null) || (billData.Count == 0))
            {
                return logisticsNo;
            }
            // Every exception from the rules, CallaRaException included, is rethrown as a plain
            // Exception whose message is the inner message after a fixed prefix, so callers see
            // only that type.
            try
            {
                logisticsNo = GetLogisticsNo(billData, param, param.BTypeCode);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("物流单号生成失败：{0}", ex.Message));
            }
            return logisticsNo;
        }

        /// <summary>
        /// 获取物流单号
        /// </summary>
        /// <param name="listBill">单据数据</param>
        /// <param name="param">请求参数</param>
        /// <param name="btypeCode">物流公司编码</param>
        /// <returns></returns>
        private string GetLogisticsNo(List<PrintData> listBill, ExpressParam param, string btypeCode)
        {
            string logisticsNo = string.Empty;
            // EMS and EYB share one rule; any other code, null included, falls to the generic
            // rule, which accepts any start that ends in a digit.
            switch (btypeCode)
            {
                case "EMS":
                case "EYB":
                    logisticsNo = GetLogisticsNoEMS(listBill, param);
                    break;
                case "SF":
                    logisticsNo = GetLogisticsNoSF(listBill, param);
                    break;
                case "ZJS":
                    logisticsNo = GetLogisticsNoZJS(listBill, param);
                    break;
                default:
                    logisticsNo = GetLogisticsNoCommon(listBill, param);
                    break;
            }
            return logisticsNo;
        }

        /// <summary>
        /// 根据起始单号生成其它单号-通用
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetLogisticsNoCommon(List<PrintData> billData, ExpressParam param)
        {
            // Generic rule: the trailing digit run is a counter and everything before it a fixed
            // prefix. Example: StartNo "AB00120", Step 1, ascending, two bills gives start = 2,
            // prefix "AB" and counter 120; the bills get "AB00120" and "AB00121", and "AB00122" is
            // returned.
            var no = param.StartNo.Length;

            string logisticsNo = string.Empty;

            // 默认起始数字在第几位开始
            int start = -1;
            // 从尾部向前遍历
            for (var i = no - 1; i >= 0; i--)
            {
                int tmp;
                // Scanning stops at the first non-digit from the right, so start ends at the
                // leftmost index of the trailing digit run; a start whose last character is not a
                // digit leaves start at -1.
                if (!int.TryParse(param.StartNo[i].ToString(), out tmp))
                {
                    break;
                }
                start = i;
            }

            if (start == -1)
            {
                throw new Exception("您所填写的起始物流单号不符合规则，请检查起始物流单号的正确性！");
            }

            // 起始单号的数字
            var startNo = param.StartNo.Substring(start);
            // len keeps the original digit count, leading zeros included, so generated counters
            // are padded back to the same width.
            var len = startNo.Length;
            // 将尾部最后的数字取出来
            var intNo = Convert.ToDecimal(startNo);
            // 取真正的起始单号
            var realBillNo = start > 0 ? param.StartNo.Substring(0, start) : string.Empty;

            // 依次生成运单号
            for (var i = 0; i < billData.Count + 1; i++)
            {
                // The offset is i * Step in the chosen direction, so pass 0 reproduces the start
                // number itself.
                var tmp = intNo + ((param.IsDesc ? -i : i) * param.Step);
                // 不能小于0
                if (tmp <= 0)
                {
                    // Zero counts as too small, so even pass 0 rejects a start whose digit run is
                    // all zeros, and a descending run stops before it would reach zero.
                    throw new Exception("您所填写的起始物流单号递减后数值过小，请检查起始物流单号的正确性！");
                }

                // ToString("0") gives the bare integer digits; PadLeft restores leading zeros but
                // never trims, so a carry widens the counter, e.g. "A99" plus 1 gives "A100".
                var tmpString = tmp.ToString("0");
                // 超过20位
                if (tmpString.Length > 20)
                {
                    // The 20-digit limit applies to the counter digits only, not to the prefix.
                    throw new Exception("您所填写的起始物流单号递增后超过了20位，请检查起始物流单号的正确性！");
                }

                // The loop runs Count + 1 times: passes below Count fill the bills, and the last
                // pass only produces the returned next number; the other rules follow the same
                // pattern.
                if (billData.Count == i)
                {
                    logisticsNo = string.Format("{0}{1}", realBillNo, tmpString.PadLeft(len, '0'));
                }
                else
                {
                    billData[i].LogistBillCode = string.Format("{0}{1}", realBillNo, tmpString.PadLeft(len, '0'));
                }
            }

            return logisticsNo;
        }

        /// <summary>
        /// 根据起始单号生成指定数量单号-ZJS
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetLogisticsNoZJS(List<PrintData> billData, ExpressParam param)
        {
            // ZJS rule: each number comes from the previous one by adding 1 to its final digit and
            // adding 1 to the digits before it. Example: "A12345" gives "A12356", then "A12360".
            var logisticsNo = string.Empty;

            // 记录末尾位
            var lastStr = string.Empty;
            // 记录末位之前的字符
            var beforeLastStr = string.Empty;
            // 记录末位数字
            int lastInt = 1;
            // 记录末位之前数字的字符串形式
            string beforeLastNum = string.Empty;
            // 记录末位之前数字的字符串形式
            string beforeLastStrNum = string.Empty;
            // tmpLogisticsNo carries the previous number between passes; pass 0 leaves it as the
            // start number.
            string tmpLogisticsNo = param.StartNo;

            for (var i = 0; i < billData.Count + 1; i++)
            {
                // 第一个单号即为起始单号
                if (i != 0)
                {
                    // 从末尾位逆向处理
                    lastStr = tmpLogisticsNo.Substring(tmpLogisticsNo.Length - 1, 1);
                    beforeLastNum = tmpLogisticsNo.Substring(0, tmpLogisticsNo.Length - 1);
                    // Convert.ToInt32 throws when the final character is not a digit, and that
                    // failure reaches the caller through the wrapper in GetLogisticsNo.
                    lastInt = Convert.ToInt32(lastStr);

                    lastInt++;

                    // A final 6 becomes 0 here; the increment of the leading digits below happens
                    // on every pass, not only on this wrap.
                    if (lastInt == 7)
                    {
                        lastInt = 0;
                    }

                    // 进位处理
                    // 获取末位之前不是数字的字符
                    beforeLastStr = Regex.Replace(beforeLastNum, "\\d", "");
                    // 获取末位之前的数字
                    beforeLastStrNum = Regex.Replace(beforeLastNum, "[^0-9]+", "");
                    // 进位操作
                    beforeLastNum = this.Add(beforeLastStrNum);

                    // Non-digit characters from anywhere before the last position are placed in
                    // front of all the digits, so "A1B23" is rebuilt as "AB134".
                    tmpLogisticsNo = beforeLastStr + beforeLastNum + lastInt.ToString();
                }

                if (billData.Count == i)
                {
                    logisticsNo = tmpLogisticsNo;
                }
                else
                {
                    billData[i].LogistBillCode = tmpLogisticsNo;
                }
            }

            return logisticsNo;
        }

        /// <summary>
        /// 根据起始单号生成指定数量单号-EMS
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetLogisticsNoEMS(List<PrintData> billData, ExpressParam param)
        {
            // EMS rule: the 13 characters are a 2-character head, an 8-digit serial at indexes
            // 2–9, a check digit at index 10 and a 2-character tail. The start's own check digit
            // is not recomputed, and the first bill gets StartNo unchanged.
            var logisticsNo = string.Empty;

            if (param.StartNo.Length != 13)// EMS快递单号长度为13位
            {
                throw new CallaRaException("您所填写的起始物流单号不符合规则，请检查起始物流单号的正确性！");
            }
            var firstCode = param.StartNo.Substring(0, 2);
            var finalCode = param.StartNo.Substring(param.StartNo.Length - 2, 2);
            var billNum = param.StartNo.Substring(2, 8);
            var firstNum = param.StartNo.Substring(2, 3);
            // Only the last 5 serial digits change; the first 3 serial digits stay fixed, and a
            // value leaving 0–99999 is refused rather than wrapped into them.
            int midNum = Convert.ToInt32(billNum.Substring(3, 5));
            for (int i = 0; i < billData.Count + 1; i++)
            {
                if (i == 0)
                {
                    // Index 0 exists because the public method returns early on an empty list.
                    billData[i].LogistBillCode = param.StartNo;
                }
                else
                {

                    // Example: serial counter 00120, Step 2, descending, pass 3 gives 120 - 6 =
                    // 114, written as "00114".
                    int checkMidNum = midNum + (param.IsDesc ? -i : i) * param.Step;
                    if (checkMidNum < 0 || checkMidNum > 99999)
                    {
                        throw new CallaRaException("您所填写的起始物流单号不符合规则，请检查起始物流单号的正确性！");
                    }
                    billNum = string.Format("{0}{1}", firstNum, checkMidNum.ToString().PadLeft(5, '0'));
                    // The check digit is a weighted mod-11 digit over the 8 serial digits with
                    // weights 8,6,4,2,3,5,9,7. Example: serial "12345678" sums to 204, and 204 %
                    // 11 = 6, so the digit is 11 - 6 = 5. Because % binds before the subtraction,
                    // checkNum lands in 1–11.
                    int checkNum = 11 - (8 * GetTheNum(billNum, 0, 1) + 6 * GetTheNum(billNum, 1, 1) + 4 * GetTheNum(billNum, 2, 1) + 2 * GetTheNum(billNum, 3, 1) + 3 * GetTheNum(billNum, 4, 1) + 5 * GetTheNum(billNum, 5, 1) + 9 * GetTheNum(billNum, 6, 1) + 7 * GetTheNum(billNum, 7, 1)) % 11;
                    // The two results that are not single digits are mapped: 11 (sum divisible by
                    // 11) becomes 5, and 10 (remainder 1) becomes 0.
                    switch (checkNum)
                    {
                        case 11: checkNum = 5; break;
                        case 10: checkNum = 0; break;
                    }
                    if (billData.Count == i)
                    {
                        // The number is rebuilt from the head, the 3 fixed digits, the padded
                        // counter, the check digit and the tail, so its length stays 13.
                        logisticsNo = string.Format("{0}{1}{2}{3}{4}", firstCode, firstNum, checkMidNum.ToString().PadLeft(5, '0'), checkNum, finalCode);
                    }
                    else
                    {
                        billData[i].LogistBillCode = string.Format("{0}{1}{2}{3}{4}", firstCode, firstNum, checkMidNum.ToString().PadLeft(5, '0'), checkNum, finalCode);
                    }
                }

            }

            return logisticsNo;
        }

        /// <summary>
        /// 根据起始单号生成指定数量单号-SF
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetLogisticsNoSF(List<PrintData> billData, ExpressParam param)
        {
            // SF rule: CreateSFNo supplies Count numbers after StartNo, and inserting StartNo
            // first gives Count + 1 entries, matching the loop below.
            if (param.StartNo.Length != 12)// 顺丰快递单号长度为12位
            {
                throw new CallaRaException("您所填写的起始物流单号不符合规则，请检查起始物流单号的正确性！");
            }
            var logisticsNo = string.Empty;
            List<string> listBillNo = new List<string>();
            // SF numbers are always generated upward one at a time; descending order is produced
            // only by sorting the bills' part of the ascending list afterwards, so Step is ignored
            // here and the extra number above them stays the next free one.
            listBillNo.AddRange(this.CreateSFNo(param.StartNo, billData.Count));
            listBillNo.Insert(0, param.StartNo);
            if (param.IsDesc == true)
            {
                // The bills' entries are ordered as strings, which matches numeric order for
                // equal-length digit strings, so the first bill gets the highest number.
                listBillNo = listBillNo.Take(billData.Count).OrderByDescending(i => i).Concat(listBillNo.Skip(billData.Count)).ToList();
            }
            for (int i = 0; i < billData.Count + 1; i++)
            {
                if (billData.Count == i)
                {
                    logisticsNo = listBillNo[i];
                }
                else
                {
                    billData[i].LogistBillCode = listBillNo[i];
                }

            }

            return logisticsNo;

        }

        /// <summary>
        /// 顺丰物流单号生成
        /// </summary>
        /// <param name="startNumber">起始物流单号</param>
        /// <param name="count">需要的物流单号个数</param>
        /// <returns></returns>
        private List<string> CreateSFNo(string startNumber, int count)
        {
            // Produces count numbers after startNumber, one per recursive call. The first 11
            // digits go up by 1, and the last digit becomes the old last digit minus an amount
            // chosen from the old digits, modulo 10. Example: "123456789012" has no 9 at index 10,
            // so 2 - 1 = 1 and the result is "123456789021".
            List<string> listBillNumber = new List<string>();


            // A startNumber that is not 12 characters long yields an empty list; the SF caller has
            // already checked the first one.
            if (startNumber.Length == 12)
            {
                string newBehindFirstBit = string.Empty;

                // Despite their names, num12 holds the first 11 characters, and num11 down to num3
                // hold the single characters at indexes 11 down to 3.
                string num12 = startNumber.Substring(0, 11);    // 前十一位
                string num11 = startNumber.Substring(11, 1);    // 十一位
                string num10 = startNumber.Substring(10, 1);    // 十位
                string num9 = startNumber.Substring(9, 1);      // 九位
                string num8 = startNumber.Substring(8, 1);      // 八位
                string num7 = startNumber.Substring(7, 1);      // 七位
                string num6 = startNumber.Substring(6, 1);      // 六位
                string num5 = startNumber.Substring(5, 1);      // 五位
                string num4 = startNumber.Substring(4, 1);      // 四位
                string num3 = startNumber.Substring(3, 1);      // 三位

                // When index 10 is 9, the amount depends on digits further left. GetLastNumByTenth
                // receives them shifted: its num12 is the last digit and its num10..num4 are the
                // characters at indexes 9 down to 3.
                if (num10 == "9")
                {
                    newBehindFirstBit = GetLastNumByTenth(newBehindFirstBit, num11, num9, num8, num7, num6, num5, num4, num3);
                }
                else
                {
                    // Otherwise the last digit drops by 1, and 0 wraps to 9.
                    newBehindFirstBit = MakeLastBit(num11, 1);
                }

                int length = num12.Length;

                // Convert.ToInt64 throws for non-digit characters in the first 11 positions.
                long billNoLong = Convert.ToInt64(num12) + 1;
                // count is decremented for the number just built, and recursion continues from
                // that number until count reaches 0, so the recursion depth equals the requested
                // count.
                count--;
                // A single "0" is prefixed when the incremented value has fewer than 11 digits,
                // e.g. "01234567890" plus 1 gives "01234567891".
                string endTemp = (billNoLong.ToString().Length < length ? "0" + billNoLong.ToString() : billNoLong.ToString()) + newBehindFirstBit;
                listBillNumber.Add(endTemp);
                if (count > 0)
                {
                    listBillNumber.AddRange(this.CreateSFNo(endTemp, count));
                }
            }

            return listBillNumber;
        }

        /// <summary>
        /// 根据之前一位生成新的尾数
        /// </summary>
        /// <param name="lastBit"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private string MakeLastBit(string lastBit, int step)
        {
            // Subtracts step from the digit modulo 10 for steps up to 10: 3 with step 4 gives 9,
            // and any digit with step 10 comes back unchanged.
            int num = Convert.ToInt32(lastBit);
            return num - step < 0 ? (10 + (num - step)).ToString() : (num - step).ToString();
        }

        /// <summary>
        /// 截取字符串中指定位置的数字
        /// </summary>
        /// <param name="str"></param>
        /// <param name="startIndex"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private int GetTheNum(string str, int startIndex, int len = 1)
        {
            // Callers pass one-digit slices; Convert.ToInt32 throws if the slice is not numeric.
            return Convert.ToInt32(str.Substring(startIndex, len));
        }

        /// <summary>
        /// 获取第九位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num9"></param>
        /// <param name="num8"></param>
        /// <param name="num7"></param>
        /// <param name="num6"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumByNinth(string newBehindFirstBit, string num12, string num9, string num8, string num7, string num6, string num5, string num4)
        {
            // Index 8 decides here: even digits subtract 7, odd digits below 9 subtract 8, and a 9
            // moves to index 7.
            switch (num9)
            {
                case "0":
                case "2":
                case "4":
                case "6":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 7); break;
                case "1":
                case "3":
                case "5":
                case "7":
                    newBehindFirstBit = MakeLastBit(num12, 8); break;
                case "9":
                    newBehindFirstBit = GetLastNumByEighth(newBehindFirstBit, num12, num8, num7, num6, num5, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取第八位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num8"></param>
        /// <param name="num7"></param>
        /// <param name="num6"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumByEighth(string newBehindFirstBit, string num12, string num8, string num7, string num6, string num5, string num4)
        {
            // At index 7, digits 0, 3 and 6 use step 10, which leaves the last digit unchanged;
            // the other digits below 9 subtract 1.
            switch (num8)
            {
                case "0":
                case "3":
                case "6":
                    newBehindFirstBit = MakeLastBit(num12, 10); break;
                case "1":
                case "2":
                case "4":
                case "5":
                case "7":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 1); break;
                case "9":
                    newBehindFirstBit = GetLastNumBySeventh(newBehindFirstBit, num12, num7, num6, num5, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取第七位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num7"></param>
        /// <param name="num6"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumBySeventh(string newBehindFirstBit, string num12, string num7, string num6, string num5, string num4)
        {
            // At index 6, 0 subtracts 3 and the digits 1–8 subtract 4.
            switch (num7)
            {
                case "0":
                    newBehindFirstBit = MakeLastBit(num12, 3); break;
                case "1":
                case "2":
                case "3":
                case "6":
                case "4":
                case "5":
                case "7":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 4); break;
                case "9":
                    newBehindFirstBit = GetLastNumBySixth(newBehindFirstBit, num12, num6, num5, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取第六位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num6"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumBySixth(string newBehindFirstBit, string num12, string num6, string num5, string num4)
        {
            // At index 5, every digit below 9 subtracts 7.
            switch (num6)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "6":
                case "4":
                case "5":
                case "7":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 7); break;
                case "9":
                    newBehindFirstBit = GetLastNumByFifth(newBehindFirstBit, num12, num5, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取第五位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumByFifth(string newBehindFirstBit, string num12, string num5, string num4)
        {
            // At index 4, 3 and 6 subtract 2, and the other digits below 9 subtract 1.
            switch (num5)
            {
                case "0":
                case "1":
                case "2":
                case "4":
                case "5":
                case "7":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 1); break;
                case "3":
                case "6":
                    newBehindFirstBit = MakeLastBit(num12, 2); break;
                case "9":
                    newBehindFirstBit = GetLastNumByFourth(newBehindFirstBit, num12, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取第四位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumByFourth(string newBehindFirstBit, string num12, string num4)
        {
            // At index 3, even digits subtract 5 and odd digits below 9 subtract 6.
            switch (num4)
            {
                case "0":
                case "2":
                case "4":
                case "6":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 5); break;
                case "1":
                case "3":
                case "5":
                case "7":
                    newBehindFirstBit = MakeLastBit(num12, 6); break;
                case "9":
                    // A 9 here means indexes 3 to 10 are all 9, which the chain does not handle,
                    // so generation stops with an exception.
                    throw new Exception("当前顺丰快递物流单号生成规则不支持单号中4-11位都为9的物流单号");
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 获取运单号的第十位
        /// </summary>
        /// <param name="newBehindFirstBit"></param>
        /// <param name="num12"></param>
        /// <param name="num10"></param>
        /// <param name="num9"></param>
        /// <param name="num8"></param>
        /// <param name="num7"></param>
        /// <param name="num6"></param>
        /// <param name="num5"></param>
        /// <param name="num4"></param>
        /// <returns></returns>
        private string GetLastNumByTenth(string newBehindFirstBit, string num12, string num10, string num9, string num8, string num7, string num6, string num5, string num4)
        {
            // Switches on the character at index 9: 3 or 6 subtract 5, other digits below 9
            // subtract 4, and a 9 passes the decision to index 8. A non-digit matches no case and
            // returns newBehindFirstBit as passed in, which is empty from CreateSFNo.
            switch (num10)
            {
                case "0":
                case "1":
                case "2":
                case "4":
                case "5":
                case "7":
                case "8":
                    newBehindFirstBit = MakeLastBit(num12, 4); break;
                case "3":
                case "6":
                    newBehindFirstBit = MakeLastBit(num12, 5); break;
                case "9":
                    newBehindFirstBit = GetLastNumByNinth(newBehindFirstBit, num12, num9, num8, num7, num6, num5, num4);
                    break;
            }
            return newBehindFirstBit;
        }

        /// <summary>
        /// 字符串进位
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string Add(string s)
        {
            // Non-numeric or empty input parses as 0, so the result is 1. The inner Format builds
            // a pattern like "{0:d4}" for a 4-character input, zero-padding the result to the
            // input's width: "0099" gives "0100", while "99" widens to "100".
            long num = 0;
            // 字符串整体转换为数字
            long.TryParse(s, out num);
            // num++自加
            num++;
            // 返回num的字符串，而且保留s长度的位数，得到所需的数值
            // 格式：{0:d2}
            return string.Format(string.Format("{{0:d{0}}}", s.Length), num);
        }

    }
}
