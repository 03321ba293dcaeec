using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Filters RR or HR input with a 7-point median check and turns RR intervals into a smoothed
    /// heart-rate curve, emitting one HR sample each time the accumulated beat time passes the
    /// output interval.
    /// </summary>
    internal class CurveData
    {
        private const int MIN_RR = 250;
        private const int MAX_RR = 2000;
        private const int MIN_HR = 30;
        private const int MAX_HR = 240;


        private const int NPointsMedian = 7;
        /// <summary>
        /// The integer division gives 3, the index of the centre sample in a 7-sample window.
        /// </summary>
        private static readonly int MedianMiddlePoint = NPointsMedian / 2;

        private float _hrPrevious;
        private float _hrNew;
        private int hr_ref; //value of hr on display before this beat
        private int hr_cbit; //when we want no  big jump shown to display we set this to 1
        private int hr_good_count; //counter used in fault cheking, to see if the previous beat was ok or not
        private int hr_disp_enabled; //this enables us to set the value directly to the display once
        private int hr_divbit; //used to say how fast we should change the value of hr_prev
        private int hr_rel; //value we return if display is enabled
        private int hr_bak; //value we use when no new beat in 6 s
        private DateTime beatTime;
        private int _lastCorrectValue;
        private int minHRorRRValue;
        private int maxHRorRRValue;
        private int _recLength;
        private List<ExerciseDataSample> outRRlist;
        private List<ExerciseDataSample> InDataList;
        private List<ExerciseDataSample> HRlist;
        private List<ExerciseDataSample> HRbtblist;
        private bool _isOnline;
        private ExerciseDataType outputDataType = ExerciseDataType.HR_1;
        private ExerciseDataType inputDataType = ExerciseDataType.RR;

        public CurveData(bool isOnline)
        {
            _hrPrevious = 0;
            hr_ref = 0;
            hr_rel = 0;
            hr_good_count = 0;
            hr_disp_enabled = 0;
            hr_cbit = 0;
            hr_divbit = 0;
            hr_bak = 0;
            beatTime = DateTime.MinValue;
            _recLength = 0;
            outRRlist = new List<ExerciseDataSample>();
            InDataList = new List<ExerciseDataSample>();
            HRlist = new List<ExerciseDataSample>();
            HRbtblist = new List<ExerciseDataSample>();
            _isOnline = isOnline;
            minHRorRRValue = MIN_RR;
            // Limits start out as RR limits in milliseconds. They switch to bpm only when HR data
            // is added.
            maxHRorRRValue = MAX_RR;
        }

        /// <summary>
        /// Copy CurveData from other curve_data
        /// </summary>
        /// <param name="curve_data"></param>
        public void CopyCurveData(CurveData curve_data)
        {
            try
            {
                _hrNew = curve_data._hrNew;
                _hrPrevious = curve_data._hrPrevious;
                _isOnline = curve_data._isOnline;
                _lastCorrectValue = curve_data._lastCorrectValue;
                _recLength = curve_data._recLength;
                beatTime = curve_data.beatTime;
                hr_bak = curve_data.hr_bak;
                hr_cbit = curve_data.hr_cbit;
                hr_disp_enabled = curve_data.hr_disp_enabled;
                hr_divbit = curve_data.hr_divbit;
                hr_good_count = curve_data.hr_good_count;
                hr_ref = curve_data.hr_ref;
                hr_rel = curve_data.hr_rel;

                if (curve_data.HRbtblist != null)
                {
                    HRbtblist.AddRange(curve_data.HRbtblist);
                }
                if (curve_data.HRlist != null)
                {
                    HRlist.AddRange(curve_data.HRlist);
                }
                if (curve_data.InDataList != null)
                {
                    InDataList.AddRange(curve_data.InDataList);
                }

                inputDataType = curve_data.inputDataType;
                maxHRorRRValue = curve_data.maxHRorRRValue;
                minHRorRRValue = curve_data.minHRorRRValue;
                outputDataType = curve_data.outputDataType;

                if (curve_data.outRRlist != null)
                {
                    outRRlist.AddRange(curve_data.outRRlist);
                }
            }
            catch (Team2EngineException ex)
            {
                Diagnostics.Logger.HandleException(ex);
            }
            catch (Exception ex)
            {
                Diagnostics.Logger.HandleException(ex);
            }
        }

        /// <summary>
        /// Add final samples to curve calculator after session and clear all
        /// </summary>
        /// <param name="doCorrection">Check will be done for RR samples inside the calculator</param>
        /// <returns>Last processed curve data</returns>
        public ProcessedCurveData FinalizeAndReset(bool doCorrection)
        {
            ProcessedCurveData processedData = null;

            int samplecount = InDataList.Count;
            bool tempOnline = _isOnline;
            //false is needed for making the last correction for offline
            _isOnline = false;

            if (samplecount > 0)
            {
                ExerciseDataSample lastsample = InDataList[samplecount - 1];
                // Repeating the last sample three times pushes the samples still buffered in the
                // median window through to the output.
                for (int i = 0; i < MedianMiddlePoint; i++)
                {
                    AddIncomeData(lastsample, doCorrection);
                }
            }

            processedData = ProcessedData;

            Reset();
            _isOnline = tempOnline;

            return processedData;
        }

        /// <summary>
        /// Soft reset for curve calculator
        /// </summary>
        /// <remarks>
        /// Use this method fro reset curve calculator between pauses in exercise session
        /// </remarks>
        public void Reset()
        {
            InDataList.Clear();
            HRbtblist.Clear();
            HRlist.Clear();
            outRRlist.Clear();
            minHRorRRValue = MIN_RR;
            maxHRorRRValue = MAX_RR;
            inputDataType = ExerciseDataType.RR;
            _hrPrevious = 0;
            hr_ref = 0;
            hr_rel = 0;
            hr_good_count = 0;
            hr_disp_enabled = 0;
            hr_cbit = 0;
            hr_divbit = 0;
            hr_bak = 0;
            beatTime = DateTime.MinValue;
            _recLength = 0;
        }

        /// <summary>
        /// Add new income data and recalculates 
        /// </summary>
        /// <param name="data">Income data</param>
        /// <param name="doCorrection">Check will be done for RR samples inside the calculator</param>
        /// <returns>Processed data</returns>
        public ProcessedCurveData AddIncomeData(ExerciseDataCollection data, bool doCorrection)
        {
            if (data != null && data.Count > 0)
            {
                // HR input switches the plausible range to 30 to 240 bpm and records the input
                // type, so CorrectErrors compares bpm values directly.
                if (data.IsHR)
                {
                    minHRorRRValue = MIN_HR;
                    maxHRorRRValue = MAX_HR;
                    inputDataType = data.DataType;
                }

                // Correction is only applied to RR, beat-to-beat and 1, 2 or 5 second HR data.
                // Other types pass through unchanged.
                if (data.DataType != ExerciseDataType.RR && data.DataType != ExerciseDataType.HR_BeatToBeat && data.DataType != ExerciseDataType.HR_1 && data.DataType != ExerciseDataType.HR_2 && data.DataType != ExerciseDataType.HR_5)
                {
                    doCorrection = false;
                }

                bool tempOnline = _isOnline;
                // Online mode is turned off during a batch so that output accumulates instead of
                // being cleared sample by sample. The caller's mode is restored afterwards.
                _isOnline = false;
                foreach (ExerciseDataSample sample in data)
                {
                    AddIncomeData(sample, doCorrection);
                }
                _isOnline = tempOnline;
            }
            return ProcessedData;
        }

        public ProcessedCurveData AddIncomeData(ExerciseDataSample sample, bool doCorrection)
        {
            bool doOnlineInterpolation = false;

            if (doCorrection)
            {
                InDataList.Add(sample);//From income queue

                //Analysing last sample of InDataList and all samples that are added to outRRlist.
                if (CorrectErrors())
                {
                    //if there are new samples in the outRRlist => do online interpolation
                    if (outRRlist.Count > 0)
                    {
                        int i = outRRlist.Count - 1;
                        // The HR for the first five inputs is taken straight from the newest beat
                        // because the smoothing filter has not settled yet.
                        if (UpdateOnlineHRCalculation(outRRlist[i].Data, outRRlist[i].Time, InDataList.Count <= NPointsMedian - 2) && _isOnline)
                        {
                            doOnlineInterpolation = true;
                        }
                    }
                }
            }
            else
            {
                // A zero sample is changed to 1 in place, which also changes the caller's sample
                // object.
                if (sample.Data == 0)
                {
                    sample.Data=1;
                }

                if (inputDataType == ExerciseDataType.RR)
                {
                    if (InDataList.Count > 0)
                    {
                        // Samples left buffered from an earlier corrected pass and not yet emitted
                        // are flushed, uncorrected, before the new sample.
                        for (int j = MedianMiddlePoint; j < InDataList.Count; j++)
                        {
                            ExerciseDataSample sampleDB = InDataList[j];
                            outRRlist.Add(sampleDB);
                            HRbtblist.Add(new ExerciseDataSample(ExerciseDataConvertor.InstantHeartRate(sampleDB.Data), sampleDB.Time));
                            if (UpdateOnlineHRCalculation(sampleDB.Data, sampleDB.Time, false) && _isOnline)
                            {
                                doOnlineInterpolation = true;
                            }
                        }
                        InDataList.Clear();
                    }


                    outRRlist.Add(sample);
                    HRbtblist.Add(new ExerciseDataSample(ExerciseDataConvertor.InstantHeartRate(sample.Data), sample.Time));

                    if (UpdateOnlineHRCalculation(sample.Data, sample.Time, false) && _isOnline)
                    {
                        doOnlineInterpolation = true;
                    }
                }
                else
                {
                    if (InDataList.Count > 0)
                    {
                        HRlist.AddRange(InDataList);
                        InDataList.Clear();
                    }
                    HRlist.Add(sample);
                }

            }

            ProcessedCurveData returnData = null;

            if (doOnlineInterpolation)
            {
                // The lists are copied into the result before being cleared, so the returned data
                // is not affected by the Clear calls.
                returnData = new ProcessedCurveData(outRRlist, HRlist,HRbtblist);
                outRRlist.Clear();
                HRlist.Clear();
                HRbtblist.Clear();
            }

            return returnData;  //Processed data for online calculation and return
        }

        private bool CorrectErrors()
        {
            bool curErrorBit = false;
            ExerciseDataSample lastSample;
            List<int> tempValues = new List<int>();           
            int i = 0;

            if (InDataList.Count == 0)
            {
                return false;
            }

            // Until the window holds 4 samples, each newest sample is passed through unchecked and
            // also becomes the replacement value for later faults.
            if (InDataList.Count < MedianMiddlePoint + 1)
            {
                //Not enough samples in the beginning. 
                ExerciseDataSample last = InDataList[InDataList.Count - 1];
                lastSample = new ExerciseDataSample(last.Data, (InDataList[InDataList.Count - 1].Time));
                _lastCorrectValue = lastSample.Data;
            }
            else
            {
                // From 4 to 6 samples nothing is emitted until the full 7-sample window exists.
                if (InDataList.Count < NPointsMedian)
                {
                    return false;
                }

                if (InDataList[MedianMiddlePoint].Data < minHRorRRValue || InDataList[MedianMiddlePoint].Data > maxHRorRRValue)
                {
                    //If centered point is out of limits (depending on RR/HR), it's wrong
                    curErrorBit = true;
                }

                do //Copy RR values only
                {
                    tempValues.Add(InDataList[i].Data);
                    i++;
                } while (i < NPointsMedian);

                tempValues.Sort();  //Sort it
                // NPointsMedian is odd, so index 3 of the sorted list is the true median.
                double median = tempValues[MedianMiddlePoint];	//If even number of points, this will not give correct median, but b/w left & right value
                double middlePointInstHR = InDataList[MedianMiddlePoint].Data;

                // RR values are converted to bpm first so that the 15-bpm threshold applies to
                // both input types.
                if (inputDataType == ExerciseDataType.RR)
                {
                    //Calculate for RR
                    median = ExerciseDataConvertor.InstantHeartRate((int)median);
                    middlePointInstHR = ExerciseDataConvertor.InstantHeartRate((int)middlePointInstHR);
                }

                if (!curErrorBit)
                {
                    if (Math.Abs((median - middlePointInstHR)) > 15) //If 15 BPM change, it's wrong
                    {
                        curErrorBit = true;
                    }
                }

                //Replace if centered point is invalid				
                if (curErrorBit)
                {
                    // A faulty centre sample keeps its timestamp but takes the last accepted
                    // value, so the timing stays continuous.
                    lastSample = new ExerciseDataSample(_lastCorrectValue, InDataList[MedianMiddlePoint].Time); //Wrong RR-interval
                }
                else
                {
                    lastSample = new ExerciseDataSample(InDataList[MedianMiddlePoint].Data, InDataList[MedianMiddlePoint].Time); //Correct RR-interval
                    _lastCorrectValue = lastSample.Data;
                }

                // Dropping the oldest sample slides the window. Output therefore lags input by
                // three samples.
                InDataList.RemoveAt(0); //...so it's kind of one beat delay. Nothing to do about that.
            }

            if (inputDataType == ExerciseDataType.RR)
            {
                outRRlist.Add(lastSample);
                HRbtblist.Add(new ExerciseDataSample(ExerciseDataConvertor.InstantHeartRate(lastSample.Data), lastSample.Time));
            }
            else
            {
                HRlist.Add(lastSample);
            }            

            return true;
        }

        /// <summary>
        /// Adds one RR interval to a beat-by-beat filter and emits an HR sample each time the
        /// summed intervals pass the output period. It returns true when a sample was emitted.
        /// </summary>
        private bool UpdateOnlineHRCalculation(int newRRsample, DateTime time, bool fisrtFive)
        {
            const int BIG_DIFFERENCE = 32;
            bool hrSampleChange = false;

            //Pause
            if (newRRsample > 5000)
            {
                _hrPrevious = 0;
                _hrNew = 0;
                hr_ref = 0;
                hr_rel = 0;
                hr_good_count = 0;
                hr_disp_enabled = 0;
                hr_cbit = 0;
                hr_divbit = 0;
                newRRsample -= 5000;
            }

            _recLength += newRRsample;

            // With HR_1 output the period is 1000 ms, so intervals totalling 1050 ms emit one
            // sample and carry 50 ms forward.
            if (_recLength > (1000 * (int)outputDataType))
            {
                _recLength -= (1000 * (int)outputDataType);
                hrSampleChange = true;
            }

            // Intervals under 250 ms (over 240 bpm) still count toward elapsed time but do not
            // update the HR filter.
            if (newRRsample >= MIN_RR)
            {
                _hrNew = 60000f / newRRsample; //New heartrate in BPM
                // A jump of 32 bpm or more from the last beat is treated as a possible fault. The
                // first one after display is enabled is suppressed, and a second one in a row
                // clears the suppression.
                if (Math.Abs((int)(_hrNew + 0.5f) - hr_ref) >= BIG_DIFFERENCE)
                {
                    //If difference between current and previous beat is big, set faults to 0. (Faults are fast beat to beat changes in current and previous beat)
                    if (hr_cbit == 1)
                    {
                        hr_cbit = 0;
                        if (hrSampleChange)
                        {
                            HRlist.Add(new ExerciseDataSample(hr_bak, time));
                            beatTime = time;
                        }
                        return hrSampleChange;
                    }

                    hr_good_count = 0;
                    if (hr_disp_enabled == 1)
                    {
                        hr_cbit = 1;
                        hr_disp_enabled = 0;
                        if (hrSampleChange)
                        {
                            HRlist.Add(new ExerciseDataSample(hr_bak, time));
                            beatTime = time;
                        }
                        return hrSampleChange;
                    }
                    hr_divbit = 0;
                }
                else
                {
                    //Previous beat was smooth enough
                    if (hr_disp_enabled == 1)
                    {
                        hr_rel = (int)(_hrPrevious + 0.5f);
                    }
                    else if (hr_good_count >= 4)
                    {
                        hr_divbit = 1;
                        hr_disp_enabled = 1;
                        hr_cbit = 0;
                        hr_rel = (int)(_hrPrevious + 0.5f);
                    }
                    else
                    {
                        hr_good_count++;
                    }
                }


                hr_ref = (int)(_hrNew + 0.5f);

                //Filter for heartrate value:
                float temp = _hrNew - _hrPrevious; //Difference between current beat and previous beat
                // After settling, the filter moves one eighth of the difference toward the new
                // beat, or one sixteenth above 160 bpm. Before that it moves half the difference.
                if (hr_divbit == 1)
                {
                    //If normal faults were done after that change several times in a row, increase _hrPrevious slower
                    if (hr_ref > 160)
                    {
                        _hrPrevious += temp / 16;
                    }
                    else
                    {
                        _hrPrevious += temp / 8;
                    }
                }
                else
                {
                    _hrPrevious += temp / 2; //Normal change of heartrate				
                }
            }

            if (hr_disp_enabled == 1)
            {
                hr_bak = hr_rel;
            }
            if (fisrtFive)
            {
                hr_bak = (int)(_hrNew + 0.5f);
            }

            if (hrSampleChange)
            {
                HRlist.Add(new ExerciseDataSample(hr_bak, time));
                beatTime = time;
            }
            return hrSampleChange;
        }

        internal ProcessedCurveData ProcessedData
        {
            get
            {
                // Online mode hands out the data once and then clears it. Offline mode leaves the
                // lists to keep accumulating.
                ProcessedCurveData processed = new ProcessedCurveData(outRRlist, HRlist, HRbtblist);
                if (_isOnline)
                {
                    outRRlist.Clear();
                    HRlist.Clear();
                    HRbtblist.Clear();
                }
                return processed;
            }
        }

        public int LatestOnlineHR
        {
            get 
            { 
                // While the filter has not settled, the last emitted backup value is returned
                // instead of the smoothed value.
                if (hr_disp_enabled == 1)
                {
                    return hr_rel;
                }
                else
                {
                    return hr_bak;
                }
            }
        }

        public int RecLength
        {
            get { return _recLength; }
        }
    }

    /// <summary>
    /// Holds independent copies of the lists, so clearing the source CurveData does not empty a
    /// result already handed out.
    /// </summary>
    internal class ProcessedCurveData
    {
        private List<ExerciseDataSample> _RRlist;
        private List<ExerciseDataSample> _HRlist;
        private List<ExerciseDataSample> _HRbtblist;

        public ProcessedCurveData(List<ExerciseDataSample> RRlist, List<ExerciseDataSample> HRlist, List<ExerciseDataSample> HRbtblist)
        {
            _RRlist = new List<ExerciseDataSample>(RRlist);
            _HRlist = new List<ExerciseDataSample>(HRlist);
            _HRbtblist = new List<ExerciseDataSample>(HRbtblist);
        }

        public List<ExerciseDataSample> RRvalues
        {
            get { return _RRlist; }
        }

        public List<ExerciseDataSample> HRValues
        {
            get { return _HRlist; }
        }

        public List<ExerciseDataSample> HRbtbValues
        {
            get { return _HRbtblist; }
        }
    }
}
