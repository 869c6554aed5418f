/*
 * Builds the set of statutory holiday rest days for one Gregorian year from 2001 to 2099. The
 * constructor first fills seven holiday dates: fixed dates directly, the three lunar festivals
 * through LunarCalendar, and Qingming through The24SolarTerms. It then passes each date and its
 * HolidayType to DaysOffInLieu and merges the returned days into YearOffDays. The date pass must
 * come first, because each rest-day step reads the date field the first pass wrote. The merged
 * HashSet keeps a date only once when two holidays' sets share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvaFen
{
	public class SingleYearHolidays
	{
		private int year { get; set; }
		private DateTime yuanDanDate { get; set; }
		private HashSet<DateTime> yuanDanOffDay { get; set; }
		private DateTime newYearDate { get; set; }
		private HashSet<DateTime> newYearOffDay { get; set; }
		private DateTime qingMingDate { get; set; }
		private HashSet<DateTime> qingMingOffDay { get; set; }
		private DateTime laoDongDate { get; set; }
		private HashSet<DateTime> laoDongOffDay { get; set; }
		private DateTime duanWuDate { get; set; }
		private HashSet<DateTime> duanWuOffDay { get; set; }
		private DateTime zhongQiuDate { get; set; }
		private HashSet<DateTime> zhongQiuOffDay { get; set; }
		private DateTime guoQingDate { get; set; }
		private HashSet<DateTime> guoQingOffDay { get; set; }

		/// <summary>
		/// The only public result: the rest days of all seven holidays, merged into one set.
		/// </summary>
		public HashSet<DateTime> YearOffDays { get; private set; }

		public SingleYearHolidays(int year)
		{
			// The check runs before any field is set, so a year outside 2001–2099 throws a plain
			// Exception and no object is created.
			if(year < 2001 || year > 2099)
			{
				throw new Exception("计算范围为" + 2001 + "年到" + 2099);
			}
			this.year = year;
			// CalculateYearDaysOff reads the seven date fields, so CalculateAllHolidays must run
			// before it.
			CalculateAllHolidays();
			CalculateYearDaysOff();
		}

		//元旦
		private void CalculateYuanDan()
		{
			this.yuanDanDate = new DateTime(this.year, 01, 01);
		}
		private void YuanDanOffDaysInLieu()
		{
			// A new set is made on each call, so the result never carries days from an earlier
			// run. A null or empty OffDays leaves the set empty.
			this.yuanDanOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_YuanDan, yuanDanDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					yuanDanOffDay.Add(item);
				}
			}
		}

		//春节
		private void CalculateXinNian()
		{
			System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
			// GetLeapMonth returns 0 for a year with no leap month, so the flag stays false in
			// that case.
			int leapMouth = cl.GetLeapMonth(year);
			// The flag is true only when the reported leap-month index equals 1, the month being
			// looked up.
			bool isLeafMonth = leapMouth == 1 ? true : false;
			LunarCalendar lc = new LunarCalendar(year, 1, 1, isLeafMonth);
			// The time field holds the Gregorian date matching lunar month 1, day 1.
			this.newYearDate = lc.time;
		}
		private void XinNianOffDaysInLieu()
		{
			this.newYearOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_ChunJie, newYearDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					newYearOffDay.Add(item);
				}
			}
		}

		//清明节
		private void CalculateQingMing()
		{
			// Qingming is set by a solar term, not a lunar date, so it comes from the solar-term
			// table for the year.
			The24SolarTerms s24 = new The24SolarTerms(this.year);
			this.qingMingDate = s24.Qingming_Date;
		}
		private void QingMingOffDaysInLieu()
		{
			this.qingMingOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_QingMing, qingMingDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					qingMingOffDay.Add(item);
				}
			}
		}

		//劳动节
		private void CalculateLaoDong()
		{
			this.laoDongDate = new DateTime(this.year, 05, 01);
		}
		private void LaoDongOffDaysInLieu()
		{
			this.laoDongOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_LaoDong, laoDongDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					laoDongOffDay.Add(item);
				}
			}
		}

		//端午
		private void CalculateDuanWu()
		{
			System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
			int leapMouth = cl.GetLeapMonth(year);
			// As with the Spring Festival, the leap flag is true only when the leap-month index
			// equals the target month, here 5.
			bool isLeafMonth = leapMouth == 5 ? true : false;
			LunarCalendar lc = new LunarCalendar(year, 5, 5, isLeafMonth);
			this.duanWuDate = lc.time;
		}
		private void DuanWuOffDaysInLieu()
		{
			this.duanWuOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_DuanWu, duanWuDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					duanWuOffDay.Add(item);
				}
			}
		}

		//中秋
		private void CalculateZhongQiu()
		{
			System.Globalization.ChineseLunisolarCalendar cl = new System.Globalization.ChineseLunisolarCalendar();
			int leapMouth = cl.GetLeapMonth(year);
			// The same leap-month rule applied to month 8, day 15.
			bool isLeafMonth = leapMouth == 8 ? true : false;
			LunarCalendar lc = new LunarCalendar(year, 8, 15, isLeafMonth);
			this.zhongQiuDate = lc.time;
		}
		private void ZhongQiuOffDaysInLieu()
		{
			this.zhongQiuOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_ZhongQiu, zhongQiuDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					zhongQiuOffDay.Add(item);
				}
			}
		}

		//国庆
		private void CalculateGuoQing()
		{
			this.guoQingDate = new DateTime(this.year, 10, 01);
		}
		private void GuoQingOffDaysInLieu()
		{
			this.guoQingOffDay = new HashSet<DateTime>();
			DaysOffInLieu jd = new DaysOffInLieu(HolidayType.Hd_GuoQing, guoQingDate);
			if(jd.OffDays != null && jd.OffDays.Count() > 0)
			{
				foreach (var item in jd.OffDays)
				{
					guoQingOffDay.Add(item);
				}
			}
		}

		private void CalculateAllHolidays()
		{
			CalculateYuanDan();
			CalculateXinNian();
			CalculateQingMing();
			CalculateLaoDong();
			CalculateDuanWu();
			CalculateZhongQiu();
			CalculateGuoQing();
		}

		private void CalculateYearDaysOff()
		{
			// The set is replaced before merging, so the union holds only this call's days.
			YearOffDays = new HashSet<DateTime>();
			YuanDanOffDaysInLieu();
			XinNianOffDaysInLieu();
			QingMingOffDaysInLieu();
			LaoDongOffDaysInLieu();
			DuanWuOffDaysInLieu();
			ZhongQiuOffDaysInLieu();
			GuoQingOffDaysInLieu();
			// Each step above has just assigned a new set, so the null-conditional guard never
			// skips here. Adding a date that is already present leaves the set as it was.
			yuanDanOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			newYearOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			qingMingOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			laoDongOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			duanWuOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			zhongQiuOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
			guoQingOffDay?.ToList().ForEach(o =>
			{
				YearOffDays.Add(o);
			});
		}

	}
}
