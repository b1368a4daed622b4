/*
 * Looks up a typed place name with the Nominatim search service, then downloads
 * typical-meteorological-year weather data in EPW text form for the first match's coordinates.
 * From that data it takes one calendar day's hourly temperatures, optionally averaged with
 * neighbouring days. It then writes a time series into an AmFunction, measured in seconds from a
 * chosen casting time. Both commands share state: the daily-temperature command first re-runs the
 * location lookup, which refills _currentAddress, and reads its lat/lon. All HTTP traffic goes
 * through sendQuery, which reports errors in message boxes and returns an empty string instead of
 * throwing.
 */
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using System.Windows;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Messaging;
using System.Linq;
using System;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace AtenaStudio.Preprocessor.Tests
{
    //! [Address]
    [DataContract]
    public class Address
    {
        /// <summary>
        /// The lower-case property names mirror the keys of a JSON search result, and
        /// JavaScriptSerializer fills properties by matching names. lat and lon stay strings so
        /// they can be pasted unchanged into the temperature query URL.
        /// </summary>
        [DataMember]
        public string place_id { get; set; }
        [DataMember]
        public string licence { get; set; }
        [DataMember]
        public string lat { get; set; }
        [DataMember]
        public string lon { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string display_name { get; set; }
    }
    //! [Address]

    //! [TemperatureTuple]
    /// <summary>
    /// Class describing tuples, which describes temperature at given time and date
    /// </summary>
    public class TemperatureTuple
    {
        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="month">number of month</param>
        /// <param name="day">number of day</param>
        /// <param name="hour">number of hour</param>
        /// <param name="typicalTemperature">typical temperature at given time</param>
        public TemperatureTuple(int month, int day, int hour, double typicalTemperature)
        {
            // All properties stay settable because the daily-temperature command later overwrites
            // TypicalTemperature in place with averaged values.
            this.Month = month;
            this.Day = day;
            this.Hour = hour;
            this.TypicalTemperature = typicalTemperature;
        }
        /// <summary>
        /// Number of month
        /// </summary>
        public int Month { get; set; }
        /// <summary>
        /// Number of day
        /// </summary>
        public int Day { get; set; }
        /// <summary>
        /// Number of hour
        /// </summary>
        public int Hour { get; set; }
        /// <summary>
        /// Typical temperature at given time
        /// </summary>
        public double TypicalTemperature { get; set; }
    }
    //! [TemperatureTuple]

    //! [TemperatureGeolocatorTestViewModel]
    /// <summary>
    /// ViewModel for window, which works with Open street maps and European comission API
    /// </summary>
    public class TemperatureGeolocatorTestViewModel : ObservableObject
    {
        // current address of site location
        private Address _currentAddress;
        // site location string
        private string _siteLocation;
        // site locaction result after calling API
        private string _siteLocationResult;
        // date for typical temperature
        private string _date;
        // time for casting
        private string _timeForCasting;
        // function to load temperature to
        private AmFunction _functionForDailyTemperature;
        // extra day
        private int _extraDaysForAverage;
        // indicates, whether typical temperature was loaded
        private bool _isLoadedTypicalTemperature;

        // default constructor of class TemperatureGeolocatorTestViewModel
        public TemperatureGeolocatorTestViewModel()
        {
            // The backing fields for the location are set directly, so no change notifications
            // fire during construction, while the other values go through their setters.
            _siteLocationResult = null;
            _siteLocation = "Teplice";
            this.Date = "6.12.2023";
            this.TimeForCasting = "12:00";
            this.ExtraDaysForAverage = 0;
            this.IsLoadedTypicalTemperature = false;

            // The edit command's CanExecute checks FunctionForDailyTemperature, which is assigned
            // only further down; GetDailyTemperatureCommand is created with no CanExecute, so it
            // is always enabled.
            this.ApplySiteLocationCommand = new RelayCommand(applySiteLocationExecute, applySiteLocationCanExecute);
            this.FunctionForDailyTemperatureEditCommand = new RelayCommand(functionForDailyTemperatureEditExecute, functionForDailyTemperatureEditCanExecute);

            // Builds the target function: the horizontal axis is time in seconds and the vertical
            // axis is temperature in °C, with quantities looked up from the units.
            // RemoveAllRecords leaves it empty until temperatures are loaded.
            AmFunction function = new AmFunction("Function for daily temperature");
            function.HorizontalSeries.Name = "Time";
            function.HorizontalSeries.Unit = "sec";
            function.HorizontalSeries.Quantity = UnitsConverter.GetQuantityFor(function.HorizontalSeries.Unit);

            AmFunctionSeries verticalSeries = function.VerticalSeries[0];
            verticalSeries.Name = "Typical temperature";
            verticalSeries.Unit = "°C";
            verticalSeries.Quantity = UnitsConverter.GetQuantityFor(verticalSeries.Unit);
            function.RemoveAllRecords();

            // The collection starts with this single function and is also the list in which a
            // cancelled edit swaps in the restored clone.
            this.AvailableFunctionsForDailyTemperature = new ObservableCollection<AmFunction>() { function };
            this.FunctionForDailyTemperature = function;

            this.GetDailyTemperatureCommand = new RelayCommand(getDailyTemperatureExecute);
        }
        /// <summary>
        /// Site location
        /// </summary>
        public string SiteLocation
        {
            get
            {
                return _siteLocation;
            }
            set
            {
                // Each setter in this class raises PropertyChanged only when the value actually
                // differs, so rebinding the same value causes no UI update.
                if (_siteLocation != value)
                {
                    _siteLocation = value;
                    this.RaisePropertyChanged(() => SiteLocation);
                }
            }
        }
        /// <summary>
        /// Applies site locaction to window
        /// </summary>
        public RelayCommand ApplySiteLocationCommand { get; private set; }
        /// <summary>
        /// Result after applying site locaction
        /// </summary>
        public string SiteLocationResult
        {
            get
            {
                return _siteLocationResult;
            }
            set
            {
                if(_siteLocationResult != value)
                {
                    _siteLocationResult = value;
                    this.RaisePropertyChanged(() => SiteLocationResult);
                    // SiteLocationResultVisibility is derived from this field, so it is notified
                    // together with it.
                    this.RaisePropertyChanged(() => SiteLocationResultVisibility);
                }
            }
        }
        /// <summary>
        /// Visibility of site location (Visible if site locaion was not null, Collapsed otherwise)
        /// </summary>
        public Visibility SiteLocationResultVisibility
        {
            get
            {
                // A null result hides the result display, and an empty string still counts as
                // visible.
                if (_siteLocationResult == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Date for typical temperature (d.M.yyyy)
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }
            set
            {
                if(_date != value)
                {
                    _date = value;
                    this.RaisePropertyChanged(() => Date);
                }
            }
        }
        /// <summary>
        /// Time for casting (H:m)
        /// </summary>
        public string TimeForCasting
        {
            get
            {
                return _timeForCasting;
            }
            set
            {
                if(_timeForCasting != value)
                {
                    _timeForCasting = value;
                    this.RaisePropertyChanged(() => TimeForCasting);
                }
            }
        }
        /// <summary>
        /// Available functions for daily temperature
        /// </summary>
        public ObservableCollection<AmFunction> AvailableFunctionsForDailyTemperature { get; private set; }
        /// <summary>
        /// Function, where typical temperature data will placed.
        /// </summary>
        public AmFunction FunctionForDailyTemperature
        {
            get
            {
                return _functionForDailyTemperature;
            }
            set
            {
                if(_functionForDailyTemperature != value)
                {
                    _functionForDailyTemperature = value;
                    this.RaisePropertyChanged(() => FunctionForDailyTemperature);
                }
            }
        }
        /// <summary>
        /// Extra day
        /// </summary>
        public int ExtraDaysForAverage
        {
            get
            {
                return _extraDaysForAverage;
            }
            set
            {
                if(_extraDaysForAverage != value)
                {
                    _extraDaysForAverage = value;
                    this.RaisePropertyChanged(() => ExtraDaysForAverage);
                }
            }
        }
        /// <summary>
        /// Edits selected function for temperature
        /// </summary>
        public RelayCommand FunctionForDailyTemperatureEditCommand { get; private set; }
        /// <summary>
        /// Get typical temperature
        /// </summary>
        public RelayCommand GetDailyTemperatureCommand { get; private set; }
        /// <summary>
        /// Indicates, whether temperature was loaded or not
        /// </summary>
        public bool IsLoadedTypicalTemperature
        {
            get
            {
                return _isLoadedTypicalTemperature;
            }
            set
            {
                if(_isLoadedTypicalTemperature != value)
                {
                    _isLoadedTypicalTemperature = value;
                    // TypicalTemperatureStatus has no backing field and depends only on this flag,
                    // so it is notified here.
                    this.RaisePropertyChanged(() => TypicalTemperatureStatus);
                    this.RaisePropertyChanged(() => IsLoadedTypicalTemperature);
                }
            }
        }
        /// <summary>
        /// Status of loaded typical temperature
        /// </summary>
        public string TypicalTemperatureStatus
        {
            get
            {
                if(IsLoadedTypicalTemperature == false)
                {
                    return "Data not loaded yet";
                }
                return "Typical temperature data was loaded";
            }
        }
        /// <summary>
        /// Sends query to given url and returns result in raw string
        /// </summary>
        /// <param name="query">url describing query</param>
        /// <returns>Raw query results</returns>
        private string sendQuery(string query)
        {
            // An empty string is the failure signal: it is returned unchanged if any stage throws,
            // and callers compare against it before parsing.
            string resultJson = string.Empty;
            // The three nested try blocks separate failures in creating and getting the response,
            // opening its stream, and reading it, each with its own message box text. None of them
            // rethrows.
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(query);
                httpWebRequest.UserAgent = "MyTestApp";

                using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    try
                    {
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), true))
                        {
                            try
                            {
                                resultJson = streamReader.ReadToEnd();
                            }
                            catch (Exception e)
                            {
                                MessageBoxStd.Error($"Error occured, while streaming http web response:\n\n{e.Message}");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBoxStd.Error($"Error occured, while getting web response stream:\n\n{e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                MessageBoxStd.Error($"Error occured, while getting http web response:\n\n{e.Message}");
            }
            // An empty string can also be a genuine empty response body, and callers cannot tell
            // it apart from a failure.
            return resultJson;
        }
        /// <summary>
        /// Executes apply site locaion command
        /// </summary>
        /// <param name="param">command parameter</param>
        private void applySiteLocationExecute(object param)
        {
            // Cleared first so that a failed or empty lookup leaves no stale coordinates for
            // getDailyTemperatureExecute to use.
            _currentAddress = null;
            // Spaces become '+', the form encoding of a space in a query string. For example,
            // "Usti nad Labem" is sent as q=Usti+nad+Labem.
            string url = "https://nominatim.openstreetmap.org/search" + "?format=json&q=" + SiteLocation.Replace(" ", "+");
            string resultFromQuery = sendQuery(url);

            // Only a non-empty response is deserialized. A failed request clears
            // SiteLocationResult through the else branch.
            if (resultFromQuery != String.Empty)
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                List<Address> adresses = js.Deserialize<List<Address>>(resultFromQuery);
                // Only the first match is used. With an empty match list, both _currentAddress and
                // SiteLocationResult keep their values.
                if(adresses.Count > 0)
                {
                    _currentAddress = adresses[0];
                    this.SiteLocationResult = _currentAddress.display_name;
                }
            }
            else
            {
                this.SiteLocationResult = null;
            }
        }
        /// <summary>
        /// Executes get daily temperature command
        /// </summary>
        /// <param name="param">command parameter</param>
        private void getDailyTemperatureExecute(object param)
        {
            // apply location
            this.applySiteLocationExecute(param);

            // define query
            if (SiteLocation == null || _currentAddress == null)
            {
                // Stops when geocoding produced no address, so the temperature query is never sent
                // without coordinates.
                return;
            }

            // The lat/lon strings from the search result are inserted verbatim, and
            // outputformat=epw asks for the EPW text layout parsed below.
            string url = "http://re.jrc.ec.europa.eu/api/v5_2/tmy?lat=" + _currentAddress.lat + "&lon=" + _currentAddress.lon + "&outputformat=epw&browser=1";
            string resultFromQuery = sendQuery(url);

            // Reset before parsing, so any early return below leaves the status at "Data not
            // loaded yet" even if an earlier load succeeded.
            IsLoadedTypicalTemperature = false;
            if (!string.IsNullOrEmpty(resultFromQuery))
            {
                // get nice form of typical TMY3 data
                string[] lines = resultFromQuery.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // The response is split on '\n' with empty lines dropped. Each row after the eight
                // header lines becomes one tuple here.
                List<TemperatureTuple> tmyDataPure = new List<TemperatureTuple>();
                // With eight lines or fewer, no tuples are produced, and the method later stops at
                // the "No typical temperature data" error.
                if (lines.Length > 8)
                {
                    // skip headers
                    for (int n = 8; n < lines.Length; n++)
                    {
                        string[] lineDecomposed = lines[n].Split(new char[] { ',' });
                        // Comma fields 1, 2 and 3 are month, day and hour, and field 6 is dry-bulb
                        // temperature in the EPW row layout. The invariant culture makes '.' the
                        // decimal separator under any locale.
                        TemperatureTuple tuple = new TemperatureTuple(int.Parse(lineDecomposed[1]), int.Parse(lineDecomposed[2]), int.Parse(lineDecomposed[3]), double.Parse(lineDecomposed[6], System.Globalization.CultureInfo.InvariantCulture));
                        tmyDataPure.Add(tuple);
                    }
                }

                // The averaging window is centred on the chosen date. For example,
                // ExtraDaysForAverage 2 gives 5 days, from two days before to two days after.
                int numDays = 1 + 2 * this.ExtraDaysForAverage;
                List<TemperatureTuple> tmyDataMoy = new List<TemperatureTuple>();
                List<Tuple<int, double>> intermediateResults = new List<Tuple<int, double>>();

                // The text is split on '.' and read as day, month, year. "6.12.2023" becomes 6
                // December 2023, and an invalid combination such as 31.2 is caught by the DateTime
                // constructor below.
                string[] dateDecomposed = this.Date.Split(new char[] { '.' });
                if (dateDecomposed.Length != 3)
                {
                    MessageBoxStd.Error("Date must be given in the form d.M.yyyy");
                    return;
                }

                DateTime curDate;
                try
                {
                    curDate = new DateTime(int.Parse(dateDecomposed[2]), int.Parse(dateDecomposed[1]), int.Parse(dateDecomposed[0]));
                }
                catch (Exception e)
                {
                    MessageBoxStd.Error($"Invalid date:\n\n{e.Message}");
                    return;
                }
                // Each day in the window is visited in order, starting at curDate minus
                // ExtraDaysForAverage days.
                for (int dayNumber = 0; dayNumber < numDays; dayNumber++)
                {
                    TimeSpan day = TimeSpan.FromDays(dayNumber);
                    TimeSpan delay = TimeSpan.FromDays(this.ExtraDaysForAverage);
                    // Only month and day are compared with the TMY rows, so windows cross year
                    // ends. For example, 31.12 with one extra day matches 30.12, 31.12 and 1.1 of
                    // the data.
                    DateTime someDate = curDate - delay + day;

                    foreach (TemperatureTuple t in tmyDataPure)
                    {
                        if (t.Month == someDate.Month && t.Day == someDate.Day)
                        {
                            // Only rows of the chosen date itself become output tuples. Rows of
                            // every day in the window, including the chosen one, feed the
                            // averages.
                            if ((curDate.Month == someDate.Month) && (curDate.Day == someDate.Day))
                            {
                                tmyDataMoy.Add(t);
                            }
                            // The hour and temperature are stored as a value pair, so overwriting
                            // TypicalTemperature on the shared tuple objects later does not change
                            // these sums.
                            intermediateResults.Add(new Tuple<int, double>(t.Hour, t.TypicalTemperature));
                        }
                    }
                }

                // For each hour of the chosen date, this adds every stored value with the same
                // hour and divides by numDays. For example, with one extra day and hour-12 values
                // 4, 6 and 8, the tuple ends at 18 / 3 = 6.
                for (int hour = 0; hour < tmyDataMoy.Count; hour++)
                {
                    int curHour = tmyDataMoy[hour].Hour;
                    double sumTemperature = 0.0;

                    foreach (Tuple<int, double> v in intermediateResults)
                    {
                        if (curHour == v.Item1)
                        {
                            sumTemperature += v.Item2;
                        }
                        tmyDataMoy[hour].TypicalTemperature = sumTemperature / numDays;
                    }
                }

                // These parallel arrays are the day's profile: hour numbers as read from the data
                // and their averaged temperatures, in row order.
                double[] typical_hours = tmyDataMoy.Select((v) => (double)v.Hour).ToArray();
                double[] temperatures_typical_series = tmyDataMoy.Select((v) => v.TypicalTemperature).ToArray();
                if (typical_hours.Length == 0)
                {
                    MessageBoxStd.Error("No typical temperature data found for the given date");
                    return;
                }

                DateTime castingTime;
                // The casting time is parsed against a fixed reference date, only to get hours
                // since midnight. Text not matching H:m stops with an error.
                if (!DateTime.TryParseExact("01.01.1990" + " " + this.TimeForCasting, "d.M.yyyy H:m", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out castingTime))
                {
                    MessageBoxStd.Error("Time for casting must be given in the form H:m");
                    return;
                }
                // Both instants fall on the same date, so their difference is just the clock time.
                // For example, "7:30" gives 27000 s, and dividing by 3600 gives delta = 7.5 hours.
                long big = new DateTimeOffset(castingTime).ToUnixTimeSeconds();
                long small = new DateTimeOffset(DateTime.ParseExact("01.01.1990" + " " + "00:00", "d.M.yyyy H:m", System.Globalization.CultureInfo.InvariantCulture)).ToUnixTimeSeconds();
                double delta = big - small;
                delta /= 3600;
                // T_s is the temperature at the exact casting time, interpolated from the daily
                // profile, and becomes the first record at time 0.
                double T_s = this.LinearInterpolate2D(delta, typical_hours, temperatures_typical_series);

                int k = 0;
                // k is the index of the first profile hour strictly after the casting time, or the
                // array length when none is later. With hours 1 to 24 and delta 7.5, k = 7 (hour
                // 8).
                for (k = 0; k < typical_hours.Length; k++) if (typical_hours[k] > delta) break;

                // corrigee is how far the casting time lies past the preceding profile hour. With
                // delta 7.5 and k = 7, it is 7.5 − 7 = 0.5. When k = 0, the preceding hour is
                // extrapolated one step before the first.
                double corrigee = delta - (k > 0 ? typical_hours[k - 1] : typical_hours[0] - (typical_hours[1] - typical_hours[0]));

                List<double> T_temperature_series_1year = new List<double>(28);
                // The profile is rotated so it starts at the first hour after the casting time and
                // wraps round to the hours before it. With k = 7, it begins with hour 8 and ends
                // with hour 7.
                T_temperature_series_1year.AddRange(temperatures_typical_series.Skip<double>(k).Take<double>(temperatures_typical_series.Length - k));
                T_temperature_series_1year.AddRange(temperatures_typical_series.Take<double>(k));

                List<double> longCourbe_Ts_Finale = new List<double>(T_temperature_series_1year.Count * 28);
                // The rotated day is repeated 28 times. With 24 hourly values, that gives 672
                // temperatures.
                for (int l = 0; l < 28; l++) longCourbe_Ts_Finale.AddRange(T_temperature_series_1year);

                // The spacing is taken from the first two hours, and all times assume this
                // constant step.
                double deltaT = typical_hours[1] - typical_hours[0];
                List<double> TimeHeur = new List<double> { deltaT };
                for (int i = 1; i < longCourbe_Ts_Finale.Count; i++) TimeHeur.Add(TimeHeur[i - 1] + deltaT);
                // The times become seconds after the casting time. With deltaT 1 and corrigee 0.5,
                // the first value (hour 8) lands at 3600 × (1 − 0.5) = 1800 s, which is 8:00 after
                // a 7:30 start.
                for (int i = 0; i < TimeHeur.Count; i++) TimeHeur[i] = 3600 * (TimeHeur[i] - corrigee);

                // Both lists get one element prepended: time 0 paired with the interpolated T_s.
                TimeHeur.Insert(0, 0);
                longCourbe_Ts_Finale.Insert(0, T_s);

                if (TimeHeur.Count != longCourbe_Ts_Finale.Count)
                {
                    System.Diagnostics.Debugger.Break();
                    return;
                }

                AmFunction func = this.FunctionForDailyTemperature;
                // The selected function is cleared before refilling, so each load replaces earlier
                // records rather than appending to them.
                func.RemoveAllRecords();
                for (int i = 0; i < TimeHeur.Count; i++)
                {
                    // Records are added to the selected function after clearing it first.
                    func.AddRecord(TimeHeur[i], new double[] { longCourbe_Ts_Finale[i] });
                }

                // This is set only after every record has been written, so the status text
                // reflects a complete load.
                IsLoadedTypicalTemperature = true;
            }
        }
        /// <summary>
        /// Checks, whether apply site location command can be executed
        /// </summary>
        /// <param name="param">command parameter</param> 
        private bool applySiteLocationCanExecute(object param)
        {
            // Only null disables the command, so an empty location string is still sent as a
            // query.
            return _siteLocation != null; 
        }
        /// <summary>
        /// Executes function for daily temperature edit command
        /// </summary>
        /// <param name="param">command parameter</param> 
        private void functionForDailyTemperatureEditExecute(object param)
        {
            ActiveState.EditedEntity = FunctionForDailyTemperature;

            FunctionDialog dialog = new FunctionDialog();
            // The clone is taken before the dialog edits the live function, and serves as the
            // restore point if the dialog is cancelled.
            AmFunction meAsIWas = this.FunctionForDailyTemperature.CreateClone(CloneTypes.WithLinks);
            // The view model receives the live function, so changes made in the dialog are applied
            // to it directly.
            AmFunctionViewModel vm = new AmFunctionViewModel(FunctionForDailyTemperature, dialog.graphView, "Edit function", true, true, false);
            dialog.DataContext = vm;
            var dialogResult = dialog.ShowDialog() == true;
            // A cancelled or closed dialog (ShowDialog not true) swaps the pre-edit clone in for
            // the edited object, both in the collection and as the selection.
            if (!dialogResult)
            {
                AvailableFunctionsForDailyTemperature.Remove(FunctionForDailyTemperature);
                AvailableFunctionsForDailyTemperature.Add(meAsIWas);
                FunctionForDailyTemperature = meAsIWas;
            }
        }
        /// <summary>
        /// Checks, whether function for daily temperature edit command can be executed
        /// </summary>
        /// <param name="param">command parameter</param> 
        private bool functionForDailyTemperatureEditCanExecute(object param)
        {
            // The edit button is enabled only while a function is selected.
            return this.FunctionForDailyTemperature != null;
        }
        /// <summary>
        /// Interpolation function... Used in experiments...
        /// found at URL https://ru.stackoverflow.com/questions/579233/%D0%9B%D0%B8%D0%BD%D0%B5%D0%B9%D0%BD%D0%B0%D1%8F-%D0%B8%D0%BD%D1%82%D0%B5%D1%80%D0%BF%D0%BE%D0%BB%D1%8F%D1%86%D0%B8%D1%8F-%D0%BD%D0%B0-c
        /// </summary>
        private double LinearInterpolate2D(double x, double[] x_array, double[] y_array)
        {
            // A length mismatch is reported and 0.0 is returned, so callers get a number rather
            // than an exception.
            if (x_array.Length != y_array.Length)
            {
                MessageBoxStd.Error("x-values and y-values have not the same dimension");
                return 0.0;
            }

            // The x and y values are paired so they stay matched when sorted by x.
            List<(double, double)> valF = new List<(double, double)>(x_array.Length);
            for (int i = 0; i < x_array.Length; i++)
            {
                valF.Add((x_array[i], y_array[i]));
            }
            // x and y values are reordered together by x ascending; lookups
            // below index both arrays by the same position.
            x_array = valF.OrderBy(value => value.Item1).Select(a => a.Item1).ToArray();
            y_array = valF.OrderBy(value => value.Item1).Select(a => a.Item2).ToArray();
            double res;
            // Outside the data range the end values are held constant. For example, with x {1,2,3}
            // and y {10,20,40}, an x of 0.5 gives 10.
            if (x < x_array[0])
            {
                res = y_array[0];
            }
            else if (x > x_array[x_array.Length - 1])
            {
                res = y_array[y_array.Length - 1];
            }
            else
            {
                // A linear search finds the x value nearest to the input. On ties, the strict
                // comparison keeps the earlier index.
                double delta = double.MaxValue;
                double closest = default;
                int index = 0;
                for (int i = 0; i < x_array.Length; i++)
                {
                    double value = x_array[i];
                    double compare_delta = Math.Abs(value - x);
                    if (compare_delta < delta)
                    {
                        closest = value;
                        delta = compare_delta;
                        index = i;
                    }
                }

                // An exact hit returns its y value directly, so no division by a zero-width
                // segment occurs.
                if (x == closest)
                {
                    res = y_array[index];
                }
                else
                {
                    // Stepping back when x lies below the nearest point makes index the left end
                    // of the enclosing segment in both cases.
                    if (x <= closest)
                    {
                        index -= 1;
                    }

                    // This is linear interpolation between index and index + 1. With x {1,2,3} and
                    // y {10,20,40}, x = 2.4 gives 20 + 20 × 0.4 = 28, and x = 2.6 steps back to
                    // the same segment and gives 32.
                    res = ((y_array[index + 1] - y_array[index]) / (x_array[index + 1] - x_array[index])) * (x - x_array[index]) + y_array[index];
                }
            }
            return res;
        }
    }
    //! [TemperatureGeolocatorTestViewModel]
}
