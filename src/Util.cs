using System;
using System.IO.IsolatedStorage;

namespace FinancialCalculators
{
	    public class Util
	    {
	    	/// <summary>
	    	/// Maps null to an empty string and trims everything else, so callers can compare or
	    	/// parse without a null check.
	    	/// </summary>
	    	public static string utlStr(string str) {
				if (str == null) {
					return "";
				} else {
					return str.Trim();
				}
			}
		
			/// <summary>
			/// Maps null, empty or only spaces to "0" so double.Parse gets a number.
			/// </summary>
			public static string utlStrNum(string str) {
				if((str == null) || ("".Equals(str.Trim()))){	
					return "0";
				} else {
					return str.Trim();
				}
			}
			
			/// <summary>
			/// Solves the periodic rate i in PV(1+i)^n + PMT((1+i)^n-1)/i + FV = 0 by Newton
			/// iteration. It throws when an iterate becomes NaN.
			/// </summary>
			public static double tvmi(double pv, double pmt, double fv, double n) {        
		       	//PV(1+I)N + PMT((1+I)N-1)/I + FV = 0
		        double i ;
		        double x, a, b, c, h;
		        const double epsMax = 1e-10;

		        // The starting guess comes from the linear form of the equation. It divides by pv
		        // unless pv rounds to zero, and then by pmt instead.
		        if(Math.Round(pv) != 0.0) {
		            i = (-fv - pv - pmt*n)/pv/n;
		        } else {
		            i = -fv/pmt/n/n;
		        }
		        
		        while(true) {
					// (1+i)^n goes through ln1 so a very small i keeps its precision.
					x = Math.Exp(n*ln1(i));
					        a = pmt/i*(x-1.0);
					        b = a+fv+pv*x;
					        c = (a + (fv * i-pmt) * n/(i + 1.0))/i;
					        h = i+b/c;
					        if(double.IsNaN(h)){
					        	throw new Exception();
					        }
					        // Stops when the relative step falls below 1e-10. There is no
					        // iteration cap, so a sequence that never converges or turns NaN keeps
					        // looping.
					        if(Math.Abs((h-i)/h) < epsMax) {
					            break;
					        }
					        i = h;
           		}
           		return h;
		    }
		
		    /// <summary>
		    /// Computes ln(1+x). When |x| &lt; 0.01 it sums x - x^2/2 + x^3/3 - ... until one more
		    /// term leaves the sum unchanged; otherwise, NaN included, it calls Math.Log.
		    /// </summary>
		    public static double ln1(double x) {
		    	double s = x;
		        double i = 2.0;
		        double s2;
		        
		        if (!(Math.Abs(x) < 0.01))
		            return Math.Log(1.0 + x);
		        x = -x;
		        double s1 = x;
		        while (true) {
		            s1 *= x;
		            s2 = s - s1 / i;
		            if (s2 == s) {
		               break;
		            }
		            i += 1.0;
		            s = s2;
		        }
            	return s2;
            }
            
            /// <summary>
            /// Returns the level monthly payment rounded to cents. Example: 1000 at 12% for 12
            /// months gives r = 0.01 and 88.85. A zero rate gives amount / months.
            /// </summary>
            public static  double calcLoan(double amount, double interest, int months) {
				double monthInterest = interest / 100 / 12;    //月利率
				if (monthInterest == 0) return Math.Round(amount / months * 100) / 100;
				double  monthPay = amount * monthInterest * Math.Pow((1+monthInterest),months) / (Math.Pow((1+monthInterest), months) - 1);
				monthPay = Math.Round(monthPay * 100);
				monthPay /= 100;
            	return monthPay;
			}
	    }	
}
