using System;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        #region -----成交记录-----

        /// <summary>
        /// Loads every export setting from stored keys. Each report reads the same shapes: a bool
        /// enable flag, an int interval counted in timer ticks or a DateTime time of day, and group
        /// and title strings. These values are read once here, so changes to stored settings only
        /// take effect after the next call.
        /// </summary>
        private void LoadSettings()
        {
            _baseSetting = Read<string>("cxcjjl_m_base");
            _apple = Read<string>("cxcjjl_m_apple");
            _quickSale = Read<string>("cxcjjl_m_quicksale");
            // Only the TimeOfDay of _startTime and _endTime is used later, so the date part of the
            // stored string has no effect. Convert.ToDateTime returns DateTime.MinValue (midnight)
            // for a null string and throws FormatException for text it cannot parse.
            _startTime = Convert.ToDateTime(Read<string>("cxcjjl_m_date"));
            _endTime = Convert.ToDateTime(Read<string>("cxcjjl_m_date2"));
            _limitTimeRange = Read<bool>("cxcjjl_m_select");
            _auto = Read<bool>("cxcjjl_m_auto");
            _refreshScj = Read<bool>("cxcjjl_m_refresh");
            _intervalScj = Read<int>("cxcjjl_m_intime");
            _groupTitleScj = Read<string>("cxcjjl_m_g_title");
            _titleScj = Read<string>("cxcjjl_m_title");
            _refreshLs = Read<bool>("cxcjjl_m_refresh_qd");
            _intervalLs = Read<int>("cxcjjl_m_intime_qd");
            _groupTitleLs = Read<string>("cxcjjl_m_g_title_qd");
            _titleLs = Read<string>("cxcjjl_m_title_qd");
            _refreshJrcj = Read<bool>("cxcjjl_m_refresh_scj");
            _intervalJrcj = Read<int>("cxcjjl_m_intime_out");
            _groupTitleJrcj = Read<string>("cxcjjl_m_g_title_out");
            _titleJrcj = Read<string>("cxcjjl_m_title_out");
            _refreshScj2 = Read<bool>("cxcjjl_m_refresh_zrt");
            _intervalScj2 = Read<int>("cxcjjl_m_intime_out2");
            _groupTitleScj2 = Read<string>("cxcjjl_m_g_title_out2");
            _titleScj2 = Read<string>("cxcjjl_m_title_out2");
            _refreshLs2 = Read<bool>("cxcjjl_m_refresh_ht");
            _dateLs2 = Read<string>("cxcjjl_m_date_ht");
            _intervalLs2 = Read<int>("cxcjjl_m_intime_out3");
            _groupTitleLs2 = Read<string>("cxcjjl_m_g_title_out3");
            _resetZjj = Read<bool>("cxcjjl_m_reset_zjqr");
            _groupTitleZjj = Read<string>("cxcjjl_m_g_title_zjqr");
            // Fixed-time reports keep only the time of day from this value. For example, a stored
            // 2000-01-01 14:30 fires after 14:30 on any day.
            _timeZjj = Read<DateTime>("cxcjjl_m_date_zjqr");
            _titleZjj = Read<string>("cxcjjl_m_gtitle_zjqr");
            _refreshMAScj2 = Read<bool>("cxcjjl_m_refresh_sz");
            _groupTitleMAScj2 = Read<string>("cxcjjl_m_g_title_sz");
            _intervalMAScj2 = Read<int>("cxcjjl_m_intime_sz");
            _titleMAScj2 = Read<string>("cxcjjl_m_g_title_sz2");
            _refreshMALs = Read<bool>("cxcjjl_m_refresh_sh");
            _groupTitleMALs = Read<string>("cxcjjl_m_g_title_sh");
            _intervalMALs = Read<int>("cxcjjl_m_intime_sh");
            _titleMALs = Read<string>("cxcjjl_m_g_title_sh2");
            _resetMAZjj = Read<bool>("cxcjjl_m_reset_zjq_sh");
            _groupTitleMAZjj = Read<string>("cxcjjl_m_g_title_zjq_sh");
            _timeMAZjj = Read<DateTime>("cxcjjl_m_date_zjq_sh");
            _titleMAZjj = Read<string>("cxcjjl_m_gtitle_zjq_sh");
            _resetMAZrbZjj = Read<bool>("cxcjjl_m_reset_zjq_zrb_sh");
            _groupTitleMAZrbZjj = Read<string>("cxcjjl_m_g_title_zjq_zrb_sh");
            _timeMAZrbZjj = Read<DateTime>("cxcjjl_m_date_zjq_zrb_sh");
            _titleMAZrbZjj = Read<string>("cxcjjl_m_gtitle_zjq_zrb_sh");
            _resetMAZrbZjj2 = Read<bool>("cxcjjl_m_reset_zjq_zrb_sz");
            _groupTitleMAZrbZjj2 = Read<string>("cxcjjl_m_g_title_zjq_zrb_sz");
            _timeMAZrbZjj2 = Read<DateTime>("cxcjjl_m_date_zjq_zrb_sz");
            _titleMAZrbZjj2 = Read<string>("cxcjjl_m_gtitle_zjq_zrb_sz");
            _refreshNhgxRpt = Read<bool>("cxcjjl_m_refresh_zrb_sz");
            _groupTitleNhgxRpt = Read<string>("cxcjjl_m_g_title_zrb_sz");
            _intervalNhgxRpt = Read<int>("cxcjjl_m_intime_zrb_sz");
            _titleNhgxRpt = Read<string>("cxcjjl_m_g_title_zrb_sz2");
            _resetMAZrbZjj3 = Read<bool>("cxcjjl_m_reset_zjq_jhjjbj_sz");
            _groupTitleMAZrbZjj3 = Read<string>("cxcjjl_m_g_title_zjq_jhjjbj_sz");
            _timeMAZrbZjj3 = Read<DateTime>("cxcjjl_m_date_zjq_jhjjbj_sz");
            _titleMAZrbZjj3 = Read<string>("cxcjjl_m_gtitle_zjq_jhjjbj_sz");
            _resetJhjjZjj = Read<bool>("cxcjjl_m_reset_zjq_jhjjbj_sh");
            _groupTitleJhjjZjj = Read<string>("cxcjjl_m_g_title_zjq_jhjjbj_sh");
            _timeJhjjZjj = Read<DateTime>("cxcjjl_m_date_zjq_jhjjbj_sh");
            _titleJhjjZjj = Read<string>("cxcjjl_m_gtitle_zjq_jhjjbj_sh");
            _resetZjjCjj = Read<bool>("cxcjjl_m_reset_cjjl_xnt");
            _groupTitleZjjCjj = Read<string>("cxcjjl_m_g_title_cjjl_xnt");
            _timeZjjCjj = Read<DateTime>("cxcjjl_m_date_cjjl_xnt");
            _titleZjjCjj = Read<string>("cxcjjl_m_gtitle_cjjl_xnt");
            _resetMultiCjj = Read<bool>("cxcjjl_m_reset_cjjl_jht");
            _groupTitleMultiCjj = Read<string>("cxcjjl_m_g_title_cjjl_jht");
            _timeMultiCjj = Read<DateTime>("cxcjjl_m_date_cjjl_jht");
            _titleMultiCjj = Read<string>("cxcjjl_m_gtitle_cjjl_jht");
            _resetSzjhjjZjj = Read<bool>("cxcjjl_m_reset_cjjl_szjhjjbj");
            _groupTitleSzjhjjZjj = Read<string>("cxcjjl_m_g_title_cjjl_szjhjjbj");
            _timeSzjhjjZjj = Read<DateTime>("cxcjjl_m_date_cjjl_szjhjjbj");
            _titleSzjhjjZjj = Read<string>("cxcjjl_m_gtitle_cjjl_szjhjjbj");
            _resetShjhjjZjj = Read<bool>("cxcjjl_m_reset_cjjl_shjhjjbj");
            _groupTitleShjhjjZjj = Read<string>("cxcjjl_m_g_title_cjjl_shjhjjbj");
            _timeShjhjjZjj = Read<DateTime>("cxcjjl_m_date_cjjl_shjhjjbj");
            _titleShjhjjZjj = Read<string>("cxcjjl_m_gtitle_cjjl_shjhjjbj");
            _refreshSaleList = Read<bool>("cxcjjl_m_refresh_sl");
            _intervalSaleList = Read<int>("cxcjjl_m_intime_sl");
            _groupTitleSaleList = Read<string>("cxcjjl_m_g_title_sl");
            _titleSaleList = Read<string>("cxcjjl_m_gtitle_sl");
            _refreshScj3 = Read<bool>("cxcjjl_m_refresh_sz2");
            _intervalScj3 = Read<int>("cxcjjl_m_intime_sz2");
            _groupTitleScj3 = Read<string>("cxcjjl_m_g_title_sz3");
            _titleScj3 = Read<string>("cxcjjl_m_gtitle_sz2");
            _refreshMASaleList = Read<bool>("cxcjjl_m_refresh_sh2");
            _intervalMASaleList = Read<int>("cxcjjl_m_intime_sh2");
            _groupTitleMASaleList = Read<string>("cxcjjl_m_g_title_sh3");
            _titleMASaleList = Read<string>("cxcjjl_m_gtitle_sh2");
            _refreshHd = Read<bool>("cxcjjl_m_refresh_hd");
            _intervalHd = Read<int>("cxcjjl_m_intime_hd");
            _groupTitleHd = Read<string>("cxcjjl_m_g_title_hd");
            _titleHd = Read<string>("cxcjjl_m_gtitle_hd");
            _refreshHle6 = Read<bool>("cxcjjl_m_refresh_hle6");
            _intervalHle6 = Read<int>("cxcjjl_m_intime_hle6");
            _groupTitleHle6 = Read<string>("cxcjjl_m_g_title_hle6");
            _titleHle6 = Read<string>("cxcjjl_m_gtitle_hle6");
            _refreshHr = Read<bool>("cxcjjl_m_refresh_hr");
            _intervalHr = Read<int>("cxcjjl_m_intime_hr");
            _groupTitleHr = Read<string>("cxcjjl_m_g_title_hr");
            _titleHr = Read<string>("cxcjjl_m_gtitle_hr");
            _refreshDjs = Read<bool>("cxcjjl_m_refresh_djs");
            _intervalDjs = Read<int>("cxcjjl_m_intime_djs");
            _groupTitleDjs = Read<string>("cxcjjl_m_g_title_djs");
            _titleDjs = Read<string>("cxcjjl_m_gtitle_djs");
            _refreshQhd = Read<bool>("cxcjjl_m_refresh_qhd");
            _intervalQhd = Read<int>("cxcjjl_m_intime_qhd");
            _groupTitleQhd = Read<string>("cxcjjl_m_g_title_qhd");
            _titleQhd = Read<string>("cxcjjl_m_gtitle_qhd");
            _refreshZjjHd = Read<bool>("cxcjjl_m_refresh_zjj");
            _intervalZjjHd = Read<int>("cxcjjl_m_intime_zjj");
            _groupTitleZjjHd = Read<string>("cxcjjl_m_g_title_zjj");
            _titleZjjHd = Read<string>("cxcjjl_m_gtitle_zjj");
            _resetHatHd = Read<bool>("cxcjjl_m_reset_zjj_hat");
            _groupTitleHatHd = Read<string>("cxcjjl_m_gTitle_zjj_hat");
            _timeHatHd = Read<DateTime>("cxcjjl_m_date_zjj_hat");
            _titleHatHd = Read<string>("cxcjjl_m_gtitle_zjj_hat");
            _resetHadHd = Read<bool>("cxcjjl_m_reset_zjj_had");
            _groupTitleHadHd = Read<string>("cxcjjl_m_gTitle_zjj_had");
            _timeHadHd = Read<DateTime>("cxcjjl_m_date_zjj_had");
            _titleHadHd = Read<string>("cxcjjl_m_gtitle_zjj_had");
        }

        #region ----方法----

        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //判断状态
            if (_limitTimeRange)
            {
                //开始时间
                double start = (DateTime.Now.TimeOfDay - _startTime.TimeOfDay).TotalMilliseconds;
                //结束时间
                double end = (DateTime.Now.TimeOfDay - _endTime.TimeOfDay).TotalMilliseconds;

                // start is negative before the window opens, and end is positive after it closes.
                // With 09:30 to 15:00, a tick at 09:00 gives start = -30 min and is skipped. A
                // tick at 15:00:00 exactly gives end = 0 and is still inside the window. If the
                // start time is later than the end time, no time of day satisfies both tests, so
                // every tick is treated as outside.
                if (start < 0 || end > 0)
                {
                    _ResetState = false;
                }
                else
                {
                    _ResetState = true;
                }
            }
            else
            {
                // With no window set, every tick counts as inside.
                _ResetState = true;
            }

            // Interval counters only advance on ticks inside the window, so time outside the
            // window does not count toward any interval.
            if (_ResetState)
            {
                if (_refreshScj)
                {
                    // The counter is incremented before the comparison. With an interval of 5, the
                    // export starts on the 5th in-window tick. An interval of 0 or less fires on
                    // the first tick.
                    _AutoRefreshScj++;
                    if (_AutoRefreshScj >= _intervalScj)
                    {
                        // Once _IsRefreshScj is set, this branch is skipped. The counter then
                        // keeps growing on every tick and is never reset here.
                        if (!_IsRefreshScj)
                        {
                            _IsRefreshScj = true;
                            CreateFile_Scj();
                            // The counter is reset only after CreateFile_Scj returns. If that call
                            // throws, both the counter and the flag stay as they are.
                            _AutoRefreshScj = 0;
                        }
                    }
                }

                if (_refreshLs)
                {
                    _AutoRefreshLs++;
                    if (_AutoRefreshLs >= _intervalLs)
                    {
                        if (!_IsRefreshLs)
                        {
                            _IsRefreshLs = true;
                            CreateFile_Ls();
                            _AutoRefreshLs = 0;
                        }
                    }
                }

                if (_refreshJrcj)
                {
                    _AutoRefreshJrcj++;
                    if (_AutoRefreshJrcj >= _intervalJrcj)
                    {
                        if (!_IsRefreshJrcj)
                        {
                            _IsRefreshJrcj = true;
                            CreateFile_Jrcj();
                            _AutoRefreshJrcj = 0;
                        }
                    }
                }

                if (_refreshScj2)
                {
                    _AutoRefreshScj2++;
                    if (_AutoRefreshScj2 >= _intervalScj2)
                    {
                        if (!_IsRefreshScj2)
                        {
                            _IsRefreshScj2 = true;
                            CreateFile_Scj2();
                            _AutoRefreshScj2 = 0;
                        }
                    }
                }

                if (_refreshLs2)
                {
                    _AutoRefreshLs2++;
                    if (_AutoRefreshLs2 >= _intervalLs2)
                    {
                        if (!_IsRefreshLs2)
                        {
                            _IsRefreshLs2 = true;
                            CreateFile_Ls2();
                            _AutoRefreshLs2 = 0;
                        }
                    }
                }

                // Fixed-time reports have no counter. The first in-window tick strictly after
                // _timeZjj's time of day triggers the export, and the flag stops any repeat. If
                // the window closes before that time arrives, this export does not start on that
                // run.
                if (_resetZjj)
                {
                    if (!_IsResetZjj)
                    {
                        // A strict comparison is used, so a tick landing exactly on the set time
                        // waits for the next tick.
                        if (DateTime.Now.TimeOfDay > _timeZjj.TimeOfDay)
                        {
                            _IsResetZjj = true;
                            CreateFile_Zjj();
                        }
                    }
                }

                if (_refreshSaleList)
                {
                    _AutoRefreshSaleList++;
                    if (_AutoRefreshSaleList >= _intervalSaleList)
                    {
                        if (!_IsRefreshSaleList)
                        {
                            _IsRefreshSaleList = true;
                            CreateFile_SaleList2();
                            _AutoRefreshSaleList = 0;
                        }
                    }
                }

                if (_refreshScj3)
                {
                    _AutoRefreshScj3++;
                    if (_AutoRefreshScj3 >= _intervalScj3)
                    {
                        if (!_IsRefreshScj3)
                        {
                            _IsRefreshScj3 = true;
                            CreateFile_Scj3();
                            _AutoRefreshScj3 = 0;
                        }
                    }
                }

                if (_refreshNhgxRpt)
                {
                    _AutoRefreshNhgxRpt++;
                    if (_AutoRefreshNhgxRpt >= _intervalNhgxRpt)
                    {
                        if (!_IsRefreshNhgxRpt)
                        {
                            _IsRefreshNhgxRpt = true;
                            CreateFile_NhgxRpt();
                            _AutoRefreshNhgxRpt = 0;
                        }
                    }
                }

                // Multi-account exports run only while MultiCreUsers holds at least one entry.
                // While the list is empty, their counters do not advance, so ticks during that
                // time do not count toward the interval.
                if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                {
                    if (_refreshMAScj2)
                    {
                        _AutoRefreshMAScj2++;
                        if (_AutoRefreshMAScj2 >= _intervalMAScj2)
                        {
                            if (!_IsRefreshMAScj2)
                            {
                                _IsRefreshMAScj2 = true;
                                MultiFile_Scj2();
                                _AutoRefreshMAScj2 = 0;
                            }
                        }
                    }

                    if (_refreshMALs)
                    {
                        _AutoRefreshMALs++;
                        if (_AutoRefreshMALs >= _intervalMALs)
                        {
                            if (!_IsRefreshMALs)
                            {
                                _IsRefreshMALs = true;
                                MultiFile_Ls();
                                _AutoRefreshMALs = 0;
                            }
                        }
                    }

                    if (_resetMAZjj)
                    {
                        if (!_IsResetMAZjj)
                        {
                            if (DateTime.Now.TimeOfDay > _timeMAZjj.TimeOfDay)
                            {
                                _IsResetMAZjj = true;
                                MultiFile_Zjj();
                            }
                        }
                    }

                    if (_resetMAZrbZjj)
                    {
                        if (!_IsResetMAZrbZjj)
                        {
                            if (DateTime.Now.TimeOfDay > _timeMAZrbZjj.TimeOfDay)
                            {
                                _IsResetMAZrbZjj = true;
                                MultiFile_ZrbZjj();
                            }
                        }
                    }

                    if (_resetMAZrbZjj2)
                    {
                        if (!_IsResetMAZrbZjj2)
                        {
                            if (DateTime.Now.TimeOfDay > _timeMAZrbZjj2.TimeOfDay)
                            {
                                _IsResetMAZrbZjj2 = true;
                                MultiFile_ZrbZjj2();
                            }
                        }
                    }

                    if (_resetMAZrbZjj3)
                    {
                        if (!_IsResetMAZrbZjj3)
                        {
                            if (DateTime.Now.TimeOfDay > _timeMAZrbZjj3.TimeOfDay)
                            {
                                _IsResetMAZrbZjj3 = true;
                                MultiFile_ZrbZjj3();
                            }
                        }
                    }

                    if (_refreshMASaleList)
                    {
                        _AutoRefreshMASaleList++;
                        if (_AutoRefreshMASaleList >= _intervalMASaleList)
                        {
                            if (!_IsRefreshMASaleList)
                            {
                                _IsRefreshMASaleList = true;
                                MultiFile_SaleList2();
                                _AutoRefreshMASaleList = 0;
                            }
                        }
                    }
                }



                // Exports that depend on _jhjjService are skipped while it is null, and their
                // flags stay unset. They can still fire on a later tick once the service is
                // assigned, as long as the set time has passed.
                if ((object)_jhjjService != null)
                {

                    if (_resetJhjjZjj)
                    {
                        if (!_IsResetJhjjZjj)
                        {
                            if (DateTime.Now.TimeOfDay > _timeJhjjZjj.TimeOfDay)
                            {
                                _IsResetJhjjZjj = true;
                                CreateFile_JhjjZjj();

                            }
                        }
                    }


                    if (_resetZjjCjj)
                    {
                        if (!_IsResetZjjCjj)
                        {
                            if (DateTime.Now.TimeOfDay > _timeZjjCjj.TimeOfDay)
                            {
                                _IsResetZjjCjj = true;
                                CreateFile_ZjjCjj();

                            }
                        }
                    }
                }

                // Everything in this block depends on _hdService. While it is null, none of these
                // counters advance.
                if ((object)_hdService != null)
                {
                    if (_refreshHd)
                    {
                        _AutoRefreshHd++;
                        if (_AutoRefreshHd >= _intervalHd)
                        {
                            if (!_IsRefreshHd)
                            {
                                _IsRefreshHd = true;
                                CreateFile_Hd();
                                _AutoRefreshHd = 0;
                            }
                        }
                    }

                    if (_refreshHle6)
                    {
                        _AutoRefreshHle6++;
                        if (_AutoRefreshHle6 >= _intervalHle6)
                        {
                            if (!_IsRefreshHle6)
                            {
                                _IsRefreshHle6 = true;
                                CreateFile_Hle6();
                                _AutoRefreshHle6 = 0;
                            }
                        }
                    }

                    if (_refreshHr)
                    {
                        _AutoRefreshHr++;
                        if (_AutoRefreshHr >= _intervalHr)
                        {
                            if (!_IsRefreshHr)
                            {
                                _IsRefreshHr = true;
                                CreateFile_Hr();
                                _AutoRefreshHr = 0;
                            }
                        }
                    }

                    if (_refreshDjs)
                    {
                        _AutoRefreshDjs++;
                        if (_AutoRefreshDjs >= _intervalDjs)
                        {
                            if (!_IsRefreshDjs)
                            {
                                _IsRefreshDjs = true;
                                CreateFile_Djs();
                                _AutoRefreshDjs = 0;
                            }
                        }
                    }

                    if (_refreshQhd)
                    {
                        _AutoRefreshQhd++;
                        if (_AutoRefreshQhd >= _intervalQhd)
                        {
                            if (!_IsRefreshQhd)
                            {
                                _IsRefreshQhd = true;
                                CreateFile_Qhd();
                                _AutoRefreshQhd = 0;
                            }
                        }
                    }

                    if (_refreshZjjHd)
                    {
                        // This report uses _AutoRefreshZjj and _IsRefreshZjj, which pair with the
                        // _refreshZjjHd and _intervalZjjHd settings.
                        _AutoRefreshZjj++;
                        if (_AutoRefreshZjj >= _intervalZjjHd)
                        {
                            if (!_IsRefreshZjj)
                            {
                                // Logs the counter value at the moment it reached the interval,
                                // before it is reset.
                                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(_AutoRefreshZjj.ToString(), "LXcNPj4HHd");
                                _IsRefreshZjj = true;
                                CreateFile_Zjj_Hd();
                                _AutoRefreshZjj = 0;
                            }
                        }
                    }

                    if (_resetHatHd)
                    {
                        if (!_IsResetHatHd)
                        {
                            // HatHd and HadHd use >=, so unlike the other fixed-time reports, a
                            // tick exactly on the set time triggers them.
                            if (DateTime.Now.TimeOfDay >= _timeHatHd.TimeOfDay)
                            {
                                _IsResetHatHd = true;
                                CreateFile_HatHd();
                            }
                        }
                    }

                    if (_resetHadHd)
                    {
                        if (!_IsResetHadHd)
                        {
                            if (DateTime.Now.TimeOfDay >= _timeHadHd.TimeOfDay)
                            {
                                _IsResetHadHd = true;
                                CreateFile_HadHd();
                            }
                        }
                    }
                }
            }

            // The three checks below sit outside the _ResetState block. They ignore the daily
            // window and fire on the first tick after their set time even when the window is
            // closed. They also run regardless of the multi-account list or either service.
            if (_resetMultiCjj)
            {
                if (!_IsResetMultiCjj)
                {
                    // The date part of _timeMultiCjj plays no part; only the time of day is
                    // compared.
                    if (DateTime.Now.TimeOfDay > _timeMultiCjj.TimeOfDay)
                    {
                        _IsResetMultiCjj = true;
                        CreateFile_MultiCjj();
                    }
                }
            }

            if (_resetSzjhjjZjj)
            {
                if (!_IsResetSzjhjjZjj)
                {
                    if (DateTime.Now.TimeOfDay > _timeSzjhjjZjj.TimeOfDay)
                    {
                        _IsResetSzjhjjZjj = true;
                        CreateFile_SzjhjjZjj();
                    }
                }
            }

            if (_resetShjhjjZjj)
            {
                if (!_IsResetShjhjjZjj)
                {
                    if (DateTime.Now.TimeOfDay > _timeShjhjjZjj.TimeOfDay)
                    {
                        _IsResetShjhjjZjj = true;
                        CreateFile_ShjhjjZjj();
                    }
                }
            }

        }

        #endregion

        #endregion
        
    }
}
