/*
 * Benchmark and setup handlers for the static TestPP class. The first two handlers time a
 * sequential and a parallel version of the same work, a prime search and an ellipse approximation,
 * then pause in the debugger so the timings and results can be read from locals. The remaining
 * handlers reset the shared DataCenter.Instance and register a fixed set of materials, each with a
 * Prototype string. All but the last then fit the view. Clear is called before any material is
 * added, so each setup starts from a reset store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Tools;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Tests
{
  public static partial class TestPP
  {
    /// <summary>
    /// Sequential filter, so the primes come back in the same order as the input.
    /// </summary>
    private static IList<int> GetPrimeList(IList<int> numbers)
    {
      return numbers.Where(IsPrime).ToList();
    }

    /// <summary>
    /// Several threads add results at once, so a ConcurrentBag is used instead of a List. The
    /// returned order is not ascending and can differ between runs, so compare it with the
    /// sequential result as a set.
    /// </summary>
    private static IList<int> GetPrimeListWithParallel(IList<int> numbers)
    {
      ConcurrentBag<int> primeNumbers = new ConcurrentBag<int>();

      Parallel.ForEach(numbers, (number) =>
      {
        if (IsPrime(number))
        {
          primeNumbers.Add(number);
        }
      });
      return primeNumbers.ToList();
    }

    /// <summary>
    /// Trial division by every i from 2 up to the square root. For 25, i runs 2 to 5 and 25 % 5 ==
    /// 0, so it returns false. For 2 and 3 the loop never runs, so they are prime. Zero, one and
    /// negatives return false early.
    /// </summary>
    private static bool IsPrime(int number)
    {
      if (number < 2)
      {
        return false;
      }

      for (int i = 2; i <= Math.Sqrt(number); i++)
      {
        if ((number % i) == 0)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Both variants get the same list of 0 to 1,999,999. Results and stopwatches are never printed
    /// and are only examined at the breakpoint.
    /// </summary>
    private static void ParallelBaseTest_Click(object sender, RoutedEventArgs e)
    {
      int upToNumber = 2000000;

      var allNumbers = Enumerable.Range(0, upToNumber).ToList();

      var stopWatch1 = Stopwatch.StartNew();
      var sequentialPrimeNumbers = GetPrimeList(allNumbers);
      stopWatch1.Stop();

      var stopWatch2 = Stopwatch.StartNew();
      var parallelPrimeNumbers = GetPrimeListWithParallel(allNumbers);
      stopWatch2.Stop();

      // Execution pauses here so the locals can be compared in the debugger.
      Debugger.Break();
    }

    private static void ApproximateCurveTest_Click(object sender, RoutedEventArgs e)
    {
      CcEllipse ce = new CcEllipse(100, 10);

      int segCount = 2500;
      long elapsedsum1 = 0, elapsedsum2 = 0;

      // Each variant runs 100 times, and the averages are the sums divided by 100.
      for (int i = 0; i < 100; i++)
      {
        var stopWatch1 = Stopwatch.StartNew();
        ce.ApproximateSequential(segCount, false);
        stopWatch1.Stop();

        var stopWatch2 = Stopwatch.StartNew();
        ce.ApproximateParallel(segCount, false);
        stopWatch2.Stop();

        // ElapsedMilliseconds is truncated to whole milliseconds per run, so runs shorter than 1
        // ms add nothing to the sum.
        elapsedsum1 += stopWatch1.ElapsedMilliseconds;
        elapsedsum2 += stopWatch2.ElapsedMilliseconds;
      }

      Debugger.Break();
    }

    /// <summary>
    /// The four DigiCon handlers have identical bodies: reset, add one concrete material, fit the
    /// view.
    /// </summary>
    private static void DigiCon1Test_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var concreteMat = new ConcreteMaterial("Concrete", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(concreteMat, true, null);

      // View
      ViewFitAllCommand.Instance.Execute(false);
    }

    private static void DigiCon2Test_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var concreteMat = new ConcreteMaterial("Concrete", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(concreteMat, true, null);

      // View
      ViewFitAllCommand.Instance.Execute(false);
    }

    private static void DigiCon3Test_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var concreteMat = new ConcreteMaterial("Concrete", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(concreteMat, true, null);

      // View
      ViewFitAllCommand.Instance.Execute(false);
    }

    private static void DigiCon4Test_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var concreteMat = new ConcreteMaterial("Concrete", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(concreteMat, true, null);

      // View
      ViewFitAllCommand.Instance.Execute(false);
    }

    /// <summary>
    /// Same as the DigiCon setups, plus a reinforcement material.
    /// </summary>
    private static void Cestar1Test_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var concreteMat = new ConcreteMaterial("Concrete", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(concreteMat, true, null);
      var rbc420Mat = new ReinforcementMaterial("Reinforcement", false) { Prototype = "CCReinforcement" };
      DataCenter.Instance.Materials.Add(rbc420Mat, true, null);

      // View
      ViewFitAllCommand.Instance.Execute(false);
    }

    /// <summary>
    /// Registers two concrete materials that share one prototype but have different names, plus
    /// tendon and soil materials. Unlike the other setups, it does not fit the view.
    /// </summary>
    private static void GeoTechTest_Click(object sender, RoutedEventArgs e)
    {
      DataCenter.Instance.Clear(true, true);

      // Material
      var wallConcreteMat = new ConcreteMaterial("Wall concrete 20/25", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(wallConcreteMat, true, null);
      var anchorConcreteMat = new ConcreteMaterial("Anchor concrete 50/60", false) { Prototype = "CC3DNonLinCementitious2" };
      DataCenter.Instance.Materials.Add(anchorConcreteMat, true, null);
      var tendonMat = new ReinforcementMaterial("Tendon material", false) { Prototype = "EuroCode 2" };
      DataCenter.Instance.Materials.Add(tendonMat, true, null);
      var soilMat = new SoilRockMaterial("Soil material", false) { Prototype= "From_Fi_and_C" };
      DataCenter.Instance.Materials.Add(soilMat, true, null);
    }
  }
}
