/*
 * Loads the trade-record export settings from stored keys and runs a timer handler that decides,
 * tick by tick, which report files to write. LoadSettings fills per-report fields: an enable flag,
 * a tick threshold or a time of day, and title strings. OnTimerElapsed reads these on every
 * elapsed event, together with counters and done flags that it owns itself. An optional daily time
 * window gates most exports, and some groups also need credit users, _jhjjService or _swapUser to
 * be present. Nothing here clears a done flag, so each export fires at most once while its flag
 * stays set.
 */
using System;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        #region -----成交记录-----

        /// <summary>
        /// Reads each setting by key through Read&lt;T&gt; and stores it in a field, in one pass
        /// with no checks between reads. An exception from any read, such as the FormatException
        /// described below, leaves the later fields unloaded. The counters and done flags that
        /// OnTimerElapsed advances and sets are not touched here. Calling this again therefore
        /// changes thresholds and times but does not re-arm a report that has already fired.
        /// </summary>
        private void LoadSettings()
        {
            // OnTimerElapsed does not read any of the _text fields; it uses only the flags, counts
            // and times loaded here.
            _text02 = Read<string>("cxcjjl_m_base");
            _text03 = Read<string>("cxcjjl_m_apple");
            _text04 = Read<string>("cxcjjl_m_quicksale");
            // Only the TimeOfDay of _time01 and _time02 is used later, so the date part of the
            // stored string has no effect. Convert.ToDateTime returns DateTime.MinValue (midnight)
            // for a null string and throws FormatException for text it cannot parse.
            _time01 = Convert.ToDateTime(Read<string>("cxcjjl_m_date"));
            _time02 = Convert.ToDateTime(Read<string>("cxcjjl_m_date2"));
            // _flag01 switches on the daily time window, and _time01 and _time02 above are its
            // bounds. Those bounds are only consulted while this flag is set.
            _flag01 = Read<bool>("cxcjjl_m_select");
            _flag02 = Read<bool>("cxcjjl_m_auto");
            _flag05 = Read<bool>("cxcjjl_m_refresh");
            // _count03 and the other _countNN values read from intime keys are tick thresholds. A
            // report fires on the tick where its counter reaches this value. A value of 0 or below
            // makes it fire on the first eligible tick, because the counter is already 1 by the
            // time it is compared.
            _count03 = Read<int>("cxcjjl_m_intime");
            _text05 = Read<string>("cxcjjl_m_g_title");
            _text06 = Read<string>("cxcjjl_m_title");
            _flag07 = Read<bool>("cxcjjl_m_refresh_qd");
            _count05 = Read<int>("cxcjjl_m_intime_qd");
            _text08 = Read<string>("cxcjjl_m_g_title_qd");
            _text09 = Read<string>("cxcjjl_m_title_qd");
            _flag09 = Read<bool>("cxcjjl_m_refresh_scj");
            _count07 = Read<int>("cxcjjl_m_intime_out");
            _text11 = Read<string>("cxcjjl_m_g_title_out");
            _text12 = Read<string>("cxcjjl_m_title_out");
            _flag11 = Read<bool>("cxcjjl_m_refresh_zrt");
            _count09 = Read<int>("cxcjjl_m_intime_out2");
            _text14 = Read<string>("cxcjjl_m_g_title_out2");
            _text15 = Read<string>("cxcjjl_m_title_out2");
            _flag13 = Read<bool>("cxcjjl_m_refresh_ht");
            _text17 = Read<string>("cxcjjl_m_date_ht");
            _count11 = Read<int>("cxcjjl_m_intime_out3");
            _text18 = Read<string>("cxcjjl_m_g_title_out3");
            _flag15 = Read<bool>("cxcjjl_m_reset_zjqr");
            _text20 = Read<string>("cxcjjl_m_g_title_zjqr");
            // Unlike _time01 and _time02, the report times from here on go straight through
            // Read<DateTime>. As with those two, only their TimeOfDay part is compared later.
            _time03 = Read<DateTime>("cxcjjl_m_date_zjqr");
            _text21 = Read<string>("cxcjjl_m_gtitle_zjqr");
            _flag17 = Read<bool>("cxcjjl_m_refresh_sz");
            _text23 = Read<string>("cxcjjl_m_g_title_sz");
            _count13 = Read<int>("cxcjjl_m_intime_sz");
            _text24 = Read<string>("cxcjjl_m_g_title_sz2");
            _flag19 = Read<bool>("cxcjjl_m_refresh_sh");
            _text26 = Read<string>("cxcjjl_m_g_title_sh");
            _count15 = Read<int>("cxcjjl_m_intime_sh");
            _text27 = Read<string>("cxcjjl_m_g_title_sh2");
            _flag21 = Read<bool>("cxcjjl_m_reset_zjq_sh");
            _text29 = Read<string>("cxcjjl_m_g_title_zjq_sh");
            _time04 = Read<DateTime>("cxcjjl_m_date_zjq_sh");
            _text30 = Read<string>("cxcjjl_m_gtitle_zjq_sh");
            _flag23 = Read<bool>("cxcjjl_m_reset_zjq_zrb_sh");
            _text32 = Read<string>("cxcjjl_m_g_title_zjq_zrb_sh");
            _time05 = Read<DateTime>("cxcjjl_m_date_zjq_zrb_sh");
            _text33 = Read<string>("cxcjjl_m_gtitle_zjq_zrb_sh");
            _flag25 = Read<bool>("cxcjjl_m_reset_zjq_zrb_sz");
            _text35 = Read<string>("cxcjjl_m_g_title_zjq_zrb_sz");
            _time06 = Read<DateTime>("cxcjjl_m_date_zjq_zrb_sz");
            _text36 = Read<string>("cxcjjl_m_gtitle_zjq_zrb_sz");
            _flag27 = Read<bool>("cxcjjl_m_refresh_zrb_sz");
            _text38 = Read<string>("cxcjjl_m_g_title_zrb_sz");
            _count17 = Read<int>("cxcjjl_m_intime_zrb_sz");
            _text39 = Read<string>("cxcjjl_m_g_title_zrb_sz2");
            _flag29 = Read<bool>("cxcjjl_m_reset_zjq_jhjjbj_sz");
            _text41 = Read<string>("cxcjjl_m_g_title_zjq_jhjjbj_sz");
            _time07 = Read<DateTime>("cxcjjl_m_date_zjq_jhjjbj_sz");
            _text42 = Read<string>("cxcjjl_m_gtitle_zjq_jhjjbj_sz");
            _flag31 = Read<bool>("cxcjjl_m_reset_zjq_jhjjbj_sh");
            _text44 = Read<string>("cxcjjl_m_g_title_zjq_jhjjbj_sh");
            _time08 = Read<DateTime>("cxcjjl_m_date_zjq_jhjjbj_sh");
            _text45 = Read<string>("cxcjjl_m_gtitle_zjq_jhjjbj_sh");
            _flag33 = Read<bool>("cxcjjl_m_reset_cjjl_xnt");
            _text47 = Read<string>("cxcjjl_m_g_title_cjjl_xnt");
            _time09 = Read<DateTime>("cxcjjl_m_date_cjjl_xnt");
            _text48 = Read<string>("cxcjjl_m_gtitle_cjjl_xnt");
            _flag35 = Read<bool>("cxcjjl_m_reset_cjjl_jht");
            _text50 = Read<string>("cxcjjl_m_g_title_cjjl_jht");
            _time10 = Read<DateTime>("cxcjjl_m_date_cjjl_jht");
            _text51 = Read<string>("cxcjjl_m_gtitle_cjjl_jht");
            _flag37 = Read<bool>("cxcjjl_m_reset_cjjl_szjhjjbj");
            _text53 = Read<string>("cxcjjl_m_g_title_cjjl_szjhjjbj");
            _time11 = Read<DateTime>("cxcjjl_m_date_cjjl_szjhjjbj");
            _text54 = Read<string>("cxcjjl_m_gtitle_cjjl_szjhjjbj");
            _flag39 = Read<bool>("cxcjjl_m_reset_cjjl_shjhjjbj");
            _text56 = Read<string>("cxcjjl_m_g_title_cjjl_shjhjjbj");
            _time12 = Read<DateTime>("cxcjjl_m_date_cjjl_shjhjjbj");
            _text57 = Read<string>("cxcjjl_m_gtitle_cjjl_shjhjjbj");
            _flag41 = Read<bool>("cxcjjl_m_refresh_sl");
            _count19 = Read<int>("cxcjjl_m_intime_sl");
            _text59 = Read<string>("cxcjjl_m_g_title_sl");
            _text60 = Read<string>("cxcjjl_m_gtitle_sl");
            _flag43 = Read<bool>("cxcjjl_m_refresh_sz2");
            _count21 = Read<int>("cxcjjl_m_intime_sz2");
            _text62 = Read<string>("cxcjjl_m_g_title_sz3");
            _text63 = Read<string>("cxcjjl_m_gtitle_sz2");
            _flag45 = Read<bool>("cxcjjl_m_refresh_sh2");
            _count23 = Read<int>("cxcjjl_m_intime_sh2");
            _text65 = Read<string>("cxcjjl_m_g_title_sh3");
            _text66 = Read<string>("cxcjjl_m_gtitle_sh2");
            _flag47 = Read<bool>("cxcjjl_m_refresh_hd");
            _count25 = Read<int>("cxcjjl_m_intime_hd");
            _text68 = Read<string>("cxcjjl_m_g_title_hd");
            _text69 = Read<string>("cxcjjl_m_gtitle_hd");
            _flag49 = Read<bool>("cxcjjl_m_refresh_hle6");
            _count27 = Read<int>("cxcjjl_m_intime_hle6");
            _text71 = Read<string>("cxcjjl_m_g_title_hle6");
            _text72 = Read<string>("cxcjjl_m_gtitle_hle6");
            _flag51 = Read<bool>("cxcjjl_m_refresh_hr");
            _count29 = Read<int>("cxcjjl_m_intime_hr");
            _text74 = Read<string>("cxcjjl_m_g_title_hr");
            _text75 = Read<string>("cxcjjl_m_gtitle_hr");
            _flag53 = Read<bool>("cxcjjl_m_refresh_djs");
            _count31 = Read<int>("cxcjjl_m_intime_djs");
            _text77 = Read<string>("cxcjjl_m_g_title_djs");
            _text78 = Read<string>("cxcjjl_m_gtitle_djs");
            _flag55 = Read<bool>("cxcjjl_m_refresh_qhd");
            _count33 = Read<int>("cxcjjl_m_intime_qhd");
            _text80 = Read<string>("cxcjjl_m_g_title_qhd");
            _text81 = Read<string>("cxcjjl_m_gtitle_qhd");
            _flag57 = Read<bool>("cxcjjl_m_refresh_zjj");
            _count35 = Read<int>("cxcjjl_m_intime_zjj");
            _text83 = Read<string>("cxcjjl_m_g_title_zjj");
            _text84 = Read<string>("cxcjjl_m_gtitle_zjj");
            _flag59 = Read<bool>("cxcjjl_m_reset_zjj_hat");
            _text86 = Read<string>("cxcjjl_m_gTitle_zjj_hat");
            _time13 = Read<DateTime>("cxcjjl_m_date_zjj_hat");
            _text87 = Read<string>("cxcjjl_m_gtitle_zjj_hat");
            _flag61 = Read<bool>("cxcjjl_m_reset_zjj_had");
            _text89 = Read<string>("cxcjjl_m_gTitle_zjj_had");
            _time14 = Read<DateTime>("cxcjjl_m_date_zjj_had");
            _text90 = Read<string>("cxcjjl_m_gtitle_zjj_had");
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
            if (_flag01)
            {
                //开始时间
                double start = (DateTime.Now.TimeOfDay - _time01.TimeOfDay).TotalMilliseconds;
                //结束时间
                double end = (DateTime.Now.TimeOfDay - _time02.TimeOfDay).TotalMilliseconds;

                // start is negative before the window opens and end is positive after it closes,
                // so both bounds are inclusive. Example with _time01 at 09:00 and _time02 at
                // 15:00: at 08:30 start is -30 minutes, so the window is shut. At exactly 15:00
                // end is 0, so that tick still counts as inside. If _time01 is later than _time02,
                // every time of day is either before the start or after the end, and the window
                // never opens.
                if (start < 0 || end > 0)
                {
                    // Outside the window the whole periodic block below is skipped, so no counter
                    // advances. Only the last three fixed-time reports can still fire on such a
                    // tick.
                    _ResetState = false;
                }
                else
                {
                    _ResetState = true;
                }
            }
            else
            {
                // With the window switched off, every tick is treated as being inside it.
                _ResetState = true;
            }

            // Ticks outside the window leave counters and done flags as they were. A counter that
            // had partly climbed therefore resumes from that count when the window reopens.
            if (_ResetState)
            {
                if (_flag05)
                {
                    // Each periodic report follows the same pattern. Its enable flag gates a
                    // counter that advances once per eligible tick, and when the counter reaches
                    // the threshold from LoadSettings the report is written and its done flag set.
                    // Example: with _count03 at 3, ticks one and two only count, and the third
                    // writes the file and resets _count04 to 0.
                    _count04++;
                    if (_count04 >= _count03)
                    {
                        // Once _flag06 is set, this branch is skipped. The counter then
                        // keeps growing on every tick and is never reset here.
                        if (!_flag06)
                        {
                            // The done flag is set before the export call, so a later tick that
                            // sees it skips this report even while the export is still running. If
                            // the export throws, the flag stays set and later ticks do not retry
                            // it. The counter reset after the call is skipped in that case as
                            // well.
                            _flag06 = true;
                            CreateFile_Scj();
                            _count04 = 0;
                        }
                    }
                }

                // The blocks from here down to the credit-user check repeat that pattern, each
                // with its own counter, threshold and done flag. One report firing therefore
                // neither delays nor resets another.
                if (_flag07)
                {
                    _count06++;
                    if (_count06 >= _count05)
                    {
                        if (!_flag08)
                        {
                            _flag08 = true;
                            CreateFile_Ls();
                            _count06 = 0;
                        }
                    }
                }

                if (_flag09)
                {
                    _count08++;
                    if (_count08 >= _count07)
                    {
                        if (!_flag10)
                        {
                            _flag10 = true;
                            CreateFile_Jrcj();
                            _count08 = 0;
                        }
                    }
                }

                if (_flag11)
                {
                    _count10++;
                    if (_count10 >= _count09)
                    {
                        if (!_flag12)
                        {
                            _flag12 = true;
                            CreateFile_Scj2();
                            _count10 = 0;
                        }
                    }
                }

                // _flag13 sits beside a stored date setting (_text17), but the trigger here is
                // only the tick count against _count11.
                if (_flag13)
                {
                    _count12++;
                    if (_count12 >= _count11)
                    {
                        if (!_flag14)
                        {
                            _flag14 = true;
                            CreateFile_Ls2();
                            _count12 = 0;
                        }
                    }
                }

                // Fixed-time reports have no counter. The first in-window tick strictly after
                // _time03's time of day triggers the export, and the flag stops any repeat. If
                // the window closes before that time arrives, this export does not start on that
                // run.
                if (_flag15)
                {
                    if (!_flag16)
                    {
                        // The comparison is strict. With _time03 at 14:00:00, a tick at exactly
                        // 14:00:00.000 does not fire; the first tick after it does.
                        if (DateTime.Now.TimeOfDay > _time03.TimeOfDay)
                        {
                            _flag16 = true;
                            CreateFile_Zjj();
                        }
                    }
                }

                // _flag41, _flag43 and _flag27 are checked inside the window block but outside the
                // credit-user check. They run even when no credit users exist.
                if (_flag41)
                {
                    _count20++;
                    if (_count20 >= _count19)
                    {
                        if (!_flag42)
                        {
                            _flag42 = true;
                            CreateFile_SaleList2();
                            _count20 = 0;
                        }
                    }
                }

                if (_flag43)
                {
                    _count22++;
                    if (_count22 >= _count21)
                    {
                        if (!_flag44)
                        {
                            _flag44 = true;
                            CreateFile_Scj3();
                            _count22 = 0;
                        }
                    }
                }

                if (_flag27)
                {
                    _count18++;
                    if (_count18 >= _count17)
                    {
                        if (!_flag28)
                        {
                            _flag28 = true;
                            CreateFile_NhgxRpt();
                            _count18 = 0;
                        }
                    }
                }

                // The reports in this group run only while
                // MultiAccountService.Instance.MultiCreUsers holds at least one entry. With none,
                // their counters stay where they are. A fixed time that passes during that period
                // fires on the first later in-window tick that finds users.
                if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                {
                    if (_flag17)
                    {
                        _count14++;
                        if (_count14 >= _count13)
                        {
                            if (!_flag18)
                            {
                                _flag18 = true;
                                ExportCreditAssetInfoFile();
                                _count14 = 0;
                            }
                        }
                    }

                    if (_flag19)
                    {
                        _count16++;
                        if (_count16 >= _count15)
                        {
                            if (!_flag20)
                            {
                                _flag20 = true;
                                MultiFile_Ls();
                                _count16 = 0;
                            }
                        }
                    }

                    // From here the group mixes four fixed-time reports (_flag21, _flag23,
                    // _flag25, _flag29) with one periodic report (_flag45). They follow the same
                    // once-only rules as those above.
                    if (_flag21)
                    {
                        if (!_flag22)
                        {
                            if (DateTime.Now.TimeOfDay > _time04.TimeOfDay)
                            {
                                _flag22 = true;
                                ExportMarginClientRateCsv();
                            }
                        }
                    }

                    if (_flag23)
                    {
                        if (!_flag24)
                        {
                            if (DateTime.Now.TimeOfDay > _time05.TimeOfDay)
                            {
                                _flag24 = true;
                                ExportMarginTargetStockCsv();
                            }
                        }
                    }

                    if (_flag25)
                    {
                        if (!_flag26)
                        {
                            if (DateTime.Now.TimeOfDay > _time06.TimeOfDay)
                            {
                                _flag26 = true;
                                ExportMarginEnSloSecuCsv(null);
                            }
                        }
                    }

                    if (_flag29)
                    {
                        if (!_flag30)
                        {
                            if (DateTime.Now.TimeOfDay > _time07.TimeOfDay)
                            {
                                _flag30 = true;
                                MultiFile_ZrbZjj3();
                            }
                        }
                    }

                    if (_flag45)
                    {
                        _count24++;
                        if (_count24 >= _count23)
                        {
                            if (!_flag46)
                            {
                                _flag46 = true;
                                MultiFile_SaleList2();
                                _count24 = 0;
                            }
                        }
                    }
                }



                // These two fixed-time reports need _jhjjService. Until it is set their times can
                // pass, and they fire on the first later in-window tick that finds it.
                if (_jhjjService != null)
                {

                    // _time08 and _time09 use the strict comparison, so a tick landing exactly on
                    // the configured time of day does not fire.
                    if (_flag31)
                    {
                        if (!_flag32)
                        {
                            if (DateTime.Now.TimeOfDay > _time08.TimeOfDay)
                            {
                                _flag32 = true;
                                CreateFile_JhjjZjj();

                            }
                        }
                    }


                    if (_flag33)
                    {
                        if (!_flag34)
                        {
                            if (DateTime.Now.TimeOfDay > _time09.TimeOfDay)
                            {
                                _flag34 = true;
                                CreateFile_ZjjCjj();

                            }
                        }
                    }
                }

                // Everything in this block is for the swap user. While there is none, none of these
                // counters advance.
                if (_swapUser != null)
                {
                    if (_flag47)
                    {
                        _count26++;
                        if (_count26 >= _count25)
                        {
                            if (!_flag48)
                            {
                                _flag48 = true;
                                CreateFile_Hd();
                                _count26 = 0;
                            }
                        }
                    }

                    // Each swap-user report keeps its own counter. Several of them reaching their
                    // thresholds on the same tick all export on that tick, in the order written.
                    if (_flag49)
                    {
                        _count28++;
                        if (_count28 >= _count27)
                        {
                            if (!_flag50)
                            {
                                _flag50 = true;
                                CreateFile_Hle6();
                                _count28 = 0;
                            }
                        }
                    }

                    if (_flag51)
                    {
                        _count30++;
                        if (_count30 >= _count29)
                        {
                            if (!_flag52)
                            {
                                _flag52 = true;
                                CreateFile_Hr();
                                _count30 = 0;
                            }
                        }
                    }

                    if (_flag53)
                    {
                        _count32++;
                        if (_count32 >= _count31)
                        {
                            if (!_flag54)
                            {
                                _flag54 = true;
                                CreateFile_Djs();
                                _count32 = 0;
                            }
                        }
                    }

                    if (_flag55)
                    {
                        _count34++;
                        if (_count34 >= _count33)
                        {
                            if (!_flag56)
                            {
                                _flag56 = true;
                                CreateFile_Qhd();
                                _count34 = 0;
                            }
                        }
                    }

                    if (_flag57)
                    {
                        // This report uses _count36 and _flag58, which pair with the
                        // _flag57 and _count35 settings.
                        _count36++;
                        if (_count36 >= _count35)
                        {
                            if (!_flag58)
                            {
                                // Logs the counter just before the export. Because it has been
                                // checked as at least _count35, the logged value is the number of
                                // eligible ticks counted since the last reset.
                                Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(_count36.ToString(), "LXcNPj4HHd");
                                _flag58 = true;
                                CreateFile_Zjj_Hd();
                                _count36 = 0;
                            }
                        }
                    }

                    if (_flag59)
                    {
                        if (!_flag60)
                        {
                            // These two use >= rather than the > of the other fixed-time reports.
                            // A tick at exactly _time13's or _time14's time of day therefore
                            // already fires.
                            if (DateTime.Now.TimeOfDay >= _time13.TimeOfDay)
                            {
                                _flag60 = true;
                                ExportSwapCodeCsv();
                            }
                        }
                    }

                    if (_flag61)
                    {
                        if (!_flag62)
                        {
                            if (DateTime.Now.TimeOfDay >= _time14.TimeOfDay)
                            {
                                _flag62 = true;
                                ExportSwapContractRelaCsv();
                            }
                        }
                    }
                }
            }

            // The last three reports sit outside the _ResetState block. The time window does not
            // gate them, and they need no credit users, _jhjjService or _swapUser. They fire on
            // the first tick after their time of day, even before _time01 or after _time02.
            if (_flag35)
            {
                if (!_flag36)
                {
                    // The date part of _time10 plays no part; only the time of day is
                    // compared.
                    if (DateTime.Now.TimeOfDay > _time10.TimeOfDay)
                    {
                        _flag36 = true;
                        CreateFile_MultiCjj();
                    }
                }
            }

            // Each of these three is checked independently. Two of them set to the same time both
            // fire on the same tick, in the order written.
            if (_flag37)
            {
                if (!_flag38)
                {
                    if (DateTime.Now.TimeOfDay > _time11.TimeOfDay)
                    {
                        _flag38 = true;
                        CreateFile_SzjhjjZjj();
                    }
                }
            }

            // Nothing in this handler clears _flag36, _flag38 or _flag40. Each of these three
            // files is therefore written at most once while its flag stays set.
            if (_flag39)
            {
                if (!_flag40)
                {
                    if (DateTime.Now.TimeOfDay > _time12.TimeOfDay)
                    {
                        _flag40 = true;
                        CreateFile_ShjhjjZjj();
                    }
                }
            }

        }

        #endregion

        #endregion
        
    }
}
