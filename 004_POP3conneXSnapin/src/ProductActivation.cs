/*
 * Handles trial-period arithmetic and activation codes. ValidationActivationCode checks a dashed
 * code position by position against parity, primality, running-sum and XOR rules, and
 * SetCustomerOrderDetail builds a random 25-character code from similar rules. Both map each
 * character to a number, with digits as 0–9 and letters from 'A' as 10 upward, and both use primo
 * for the prime positions. The static fields hold activation state for the whole process; only
 * TrialPeriodElapsed writes one of them here.
 */
using System;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace POP3.conneX.Snapin
{
    public class ProductActivation
    {
        public static bool TrialActivation;
        public static bool TrialExpired;
        public static bool RegistredActivation;
        public static bool ActivationBooked = false;    
        
        
        public static string CustomerOrderDetail = string.Empty;
        public static DateTime TrialStartDate;

        public ProductActivation()
        {
        }

        /// <summary>
        /// Verify if trial expired
        /// </summary>
        /// <returns></returns>
        public static bool IsExpiredTrial(DateTime TrialStartDate)
        {

            // True when no trial days remain, which includes a start date in the future, because
            // TrialPeriodElapsed clamps that case to zero too.
            if ((TrialPeriodElapsed(TrialStartDate)) == 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Available trial time
        /// </summary>
        /// <returns></returns>
        public static int TrialPeriodElapsed(DateTime TrialStartDate)
        {
            DateTime ActualDate = DateTime.Now;
            TimeSpan Span = ActualDate - TrialStartDate;
            // Whole elapsed days are subtracted from the limit: with TimeExpired at 60 and a start
            // 10 days and some hours ago, Span.Days is 10 and 50 days remain.
            int TrialDays = TimeExpired - Span.Days;
            // A negative count means the limit has passed, and a count above the limit means the
            // start date lies ahead of now; either way the result is 0 and the trial flag is
            // cleared.
            if ((TrialDays < 0) || (TrialDays > TimeExpired))
            {
                TrialDays = 0;
                TrialActivation = false;
            }
            return TrialDays;
        }

        public static int TimeExpired = 60;

        /// <summary>
        /// Verify if Actibation Code is valid
        /// </summary>
        /// <param name="ActivationCode"></param>
        /// <returns></returns>
        public static bool ValidationActivationCode(string ActivationCode)
        {
            
            bool CodeValid = true;
            string CustomerActivationCode = string.Empty;
            // Only the total length and the presence of a dash are checked; dashes are then
            // removed wherever they stand, and the first 25 remaining characters are examined.
            if (ActivationCode.Contains("-") && ActivationCode.Length == 29)
            {
                CustomerActivationCode = ActivationCode.Replace("-", string.Empty);
            }
            else
            {
                return false;
            }

            int[] Codes = new int[25]; //the activation code has 25 caracters
            for (int i = 0; i < 25; i++)
            {
                int valor = 0;
                // Subtracting 48 maps '0'..'9' to 0..9; letters land above 9 and drop 7 more, so
                // 'A' becomes 10 and 'U' becomes 30.
                Codes[i] = Convert.ToInt32(CustomerActivationCode[i]) - 48;

                if (Codes[i] > 9)
                {
                    Codes[i] = Codes[i] - 7;
                }




                // A continue inside the switch moves on to the next character, so every position
                // is checked, and one failure only clears CodeValid instead of ending the loop.
                switch (i)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        //pair numbers
                        if (Codes[i] % 2 == 0)
                            continue;
                        else
                        {
                            CodeValid = false;
                            continue;
                        }

                    // Positions 4 to 7 must be prime, and primo rejects 0 and 1.
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        //prime numbers
                        if (primo(Codes[i]))
                            continue;
                        else
                        {
                            CodeValid = false;
                            continue;
                        }
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        //odd numbers
                        if (Codes[i] % 2 != 0)
                            continue;
                        else
                        {
                            CodeValid = false;
                            continue;
                        }

                    case 14:
                    case 15:
                    case 16:
                    case 17:
                        //sum(0..(i-1))
                        for (int sum = 0; sum <= (i - 1); sum++)
                        {
                            valor = valor + Codes[sum];
                        }
                        // Only the low five bits of the sum count: if positions 0..13 add up to
                        // 70, position 14 must be 70 & 31 = 6.
                        valor = valor & 31;
                        if (valor == Codes[i])
                            continue;
                        else
                        {
                            CodeValid = false;
                            continue;
                        }
                        

                   // These sums start at position 14, so position 18 must equal the masked sum of
                   // positions 14 to 17, and position 20 the masked sum of positions 14 to 19.
                   case 18:
                   case 19:
                   case 20:
                        //sum(14..(i-1))
                        for (int sum = 14; sum <= (i - 1); sum++)
                        {
                            valor = valor + Codes[sum];
                        }
                        valor = valor & 31;
                        if (valor == Codes[i])
                            continue;
                        else
                        {
                            CodeValid = false;
                            continue;
                        }
                        

                    case 21:
                    case 22:
                    case 23:
                    case 24:
                        

                        // Positions 21 to 24 mirror positions 1 to 4: each must equal its partner
                        // XOR a fixed constant, cut to five bits.
                        valor = Codes[i - 20] ^ 54;
                        valor = valor & 31;
                        if (valor != Codes[i])
                            CodeValid = false;
                        continue;
                       

                }

            }

            return CodeValid;

        }

        /// <summary>
        /// Counts the divisors of a from 1 to a with the counter starting at 1, so exactly two
        /// divisors (a prime) leave it at 3. For 1 the count ends at 2, and for 0 or negative
        /// values the loop never runs, so all of these return false.
        /// </summary>
        private static bool primo(int a)
        {
            int cont1, cont2;
            cont2 = 1;
            for (cont1 = 1; cont1 <= a; cont1++)
            {
                if (a % cont1 == 0)
                    cont2 = cont2 + 1;
            };
            if (cont2 == 3)
                return true;
            else
                return false;
        }    


        /// <summary>
        /// Generate Customer Order Detail
        /// </summary>
        /// <returns></returns>
        public static string SetCustomerOrderDetail()
        {
            int[] Codes = new int[25]; //the activation code has 25 caracters
            string Code = string.Empty;
            Random R = new Random();
            int Value = 0;
            int CodeSize = 0;
            for (int i = 0; i < 25; i++)
            {
                Value = 0;
                switch (i)
                {
                    // Positions 0 to 2 are redrawn until odd; Next(0, 31) yields 0 to 30, so they
                    // fall in 1 to 29.
                    case 0:
                    case 1:
                    case 2:
                        //odd numbers
                        do
                        {
                            Value = R.Next(0, 31);
                        } while (Value % 2 == 0);
                        break;

                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        //pair numbers
                        do
                        {
                            Value = R.Next(0, 31);
                        } while (Value % 2 != 0);
                        break;

                    // Only primes below 31 can come out here, from 2 up to 29.
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        //prime number
                        do
                        {
                            Value = R.Next(0, 31);
                        } while (primo(Value) == false);
                        break;

                    // The running sums read values already stored in Codes, which is why Codes[i]
                    // is filled at the end of each pass, before the next position is computed.
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        //sum(0..(i-1))
                        for (int sum = 0; sum <= (i-1); sum++)
                        {
                            Value = Value + Codes[sum];
                        }
                        Value = Value & 31;
                        break;

                    case 17:
                    case 18:
                    case 19:
                        //sum(14..(i-1))
                        for (int sum = 14; sum <= (i - 1); sum++)
                        {
                            Value = Value + Codes[sum];
                        }
                        Value = Value & 31;
                        break;

                    // The last five positions take positions 0 to 4 XOR a fixed constant, kept to
                    // five bits.
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                        //order detail
                        Value = (Codes[i - 20]) ^ 88;
                        Value = Value & 31;
                        break;

                }
                Codes[i] = Value;
                // This reverses the mapping in ValidationActivationCode: 0..9 become '0'..'9', and
                // larger values skip seven codes to reach 'A' onward, so 31 becomes 'V'.
                int tempValue = Value + 48;
                if (tempValue > 57)
                    tempValue = tempValue + 7;

                Code = Code + (char)tempValue;
                CodeSize++;

            }

            return Code;


        }

       
     
    }
}
