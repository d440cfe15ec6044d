/*
 * Smoothing routines for series of measured values. getNeighborAverageValue takes a five-point
 * centred mean, and getSimpleFloatAverageValue averages a trailing window after dropping values
 * more than 20% from its mean. getSimpleMovingAverageValue averages over a window bounded by time
 * and point count. getSimpleMovingAverageValueWithSpeed replaces segments of the series with
 * straight lines between local averages. The methods share no state; the three bool methods return
 * false on an exception, two of them after passing it to fmServer.OnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FM_Library
{
  public class fmAntiAliasingClass
  {
    /// <summary>
    /// метод сглаживает данные из входного листа 
    /// и записывает данные в выходной лист
    /// </summary>
    public bool getNeighborAverageValue(List<double> input, out List<double> output)
    {
      bool resul = false;
      output = new List<double>();

      try
      {
        for (int i = 0; i < input.Count; i++)
        {
          double temp_value1;
          double temp_value2;
          // Missing neighbours near the ends are replaced by the end value, so with input {1, 2,
          // 3, 4, 5} output[0] is (1+1+1+2+3)/5 = 1.6 and the output has as many items as the
          // input.
          if (i == 0 || i == 1)
          {
            temp_value1 = input[0];
            temp_value2 = input[0];
          }
          else
          {
            temp_value1 = input[i - 1];
            temp_value2 = input[i - 2];
          }
          double temp_value3;
          double temp_value4;
          if (i == input.Count - 2 || i == input.Count - 1)
          {
            temp_value3 = input[input.Count - 1];
            temp_value4 = input[input.Count - 1];
          }
          else
          {
            temp_value3 = input[i + 1];
            temp_value4 = input[i + 2];
          }
          double temp_value = (temp_value1 + temp_value2 + input[i] + temp_value3 + temp_value4) / 5;

          output.Add(temp_value);
        }
        resul = true;
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
        resul = false;
      }

      return resul;
    }

    /// <summary>
    /// метод сглаживает данные ЗУТ и записывает сглаженные данные в выходной лист
    /// </summary>
    /// <param name="input">Входной лист измерений</param>
    /// <param name="output">Выходной лист измерений</param>
    /// <param name="period">значение периода прореживания (1/60 секунд)</param>
    public bool getSimpleFloatAverageValue(List<double> input, out List<double> output, int period)
    {
      bool resul = false;
      output = new List<double>();

      try
      {
        for (int i = 0; i < input.Count; i++)
        {
          double all_value = 0;
          // Points with index below period get no output, so the output is period items shorter
          // than the input, or empty when period is at least the count.
          if (i >= period)
          {
            double first_value = input[i - period];
            double second_value = input[i - period];
            double[] my_data = new double[period];
            int tmp3 = 0;
            // The window is the period values just before i; input[i] itself is not in it.
            for (int cc = i - period; cc < i; cc++)
            {
              my_data[tmp3] = input[cc];
              tmp3++;
            }
            double midle_value = 0;
            // The mean is summed during the ww = 0 pass; each slot is added before any swap
            // touches it, so the sum covers the original values.
            for (int ww = 0; ww < tmp3; ww++)
            {
              for (int qq = ww; qq < tmp3; qq++)
              {
                //подсчитаем среднее значение
                if (ww == 0)
                {
                  midle_value += my_data[qq];
                }
                if (my_data[ww] > my_data[qq])
                {
                  double tmp = my_data[ww];
                  my_data[ww] = my_data[qq];
                  my_data[qq] = tmp;
                }
              }
            }
            midle_value /= my_data.Length;
            tmp3 = 0;
            for (int ww = 0; ww < my_data.Length; ww++)
            {
              //задаем коридор измерения
              if (my_data[ww] <= midle_value + midle_value * 0.2 && my_data[ww] >= midle_value - midle_value * 0.2)
              {
                all_value += my_data[ww];
                tmp3++;
              }
            }

            // When no value lies in the band, the plain mean is used; this includes any negative
            // mean, for which the bounds invert.
            output.Add(tmp3 > 0 ? all_value / tmp3 : midle_value);
          }
        }
        resul = true;
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
        resul = false;
      }
      // resul is set to true once the output has been filled without an exception.
      return resul;
    }


    /// <summary>
    /// метод сглаживает данные ЗУТ по возможности равномерно распределяя пропущенные измерения в зависимости от скорости, и записывает 
    /// сглаженные данные в выходной лист
    /// </summary>
    /// <param name="input">Входной лист измерений</param>
    /// <param name="period">значение периода прореживания (1/60 секунд) (рекомендуемое значение 60)</param>
    public bool getSimpleMovingAverageValue(List<double> input, List<DateTime> times, out List<double> output, int period, bool invers)
    {
      bool resul = false;
      output = new List<double>();

      // privios counts points taken before i and next counts points taken from i on; both are
      // reset after each averaged point.
      int privios = 0, next = 0;
      double calibr_value;
      int i, j;
      try
      {
        for (i = 0; i < input.Count; i++)
        {
          // The time limit is period / 2.5 minutes, which is 24 minutes for period 60; points
          // within it of the first time take all earlier points as their left part.
          if ((times[i] - times[0]).TotalMinutes < period / 2.5)
          {
            privios = i;
          }
          else
          {
            // Otherwise the loop walks back while the gap to times[j] stays under the limit, so
            // privios ends as the distance to the farthest such point.
            for (j = i; j >= 0; j--)
            {
              if ((times[i] - times[j]).TotalMinutes < period / 2.5)
              {
                privios = i - j;
              }
              else
              {
                break;
              }
            }
          }
          // When the left part reaches period it is capped and next stays 0, so only the period
          // earlier points are averaged and input[i] is left out.
          if (privios >= period)
          {
            privios = period;
          }
          else
          {
            // With ascending times the difference is never positive, so next grows until privios +
            // next reaches period or the list ends; period 60 with privios 10 gives next 50.
            for (j = i; j < input.Count; j++)
            {
              if ((times[i] - times[j]).TotalMinutes < period / 2.5)
              {
                next = j - i;
                if (next + privios >= period)
                {
                  break;
                }
              }
            }
          }

          if (privios + next == 0)
          {
            output.Add(input[i]);
          }
          else
          {
            calibr_value = 0;
            // Averages input[i - privios] through input[i + next - 1], which is privios + next
            // values.
            for (j = i - privios; j < i + next; j++)
            {
              calibr_value += input[j];
            }
            output.Add(calibr_value / (privios + next));
            privios = 0;
            next = 0;
          }
        }
        resul = true;
      }
      catch (Exception)
      {
        // A times list shorter than input ends here with false and the output filled up to that
        // point.
        resul = false;
      }
      return resul;
    }


    public void getSimpleMovingAverageValueWithSpeed(List<double> input, List<DateTime> in_time,
      out List<double> output, int period, int start_range, int epsilon, bool UseAllAlgorithm)
    {
      int epsilon0 = start_range;
      int epsilon1 = 0;

      output = new List<double>();
      // output is the same list object as input, so the caller's input list is rewritten in place.
      output = input;

      Int32 countIterate = epsilon0;
      Int32 skipIterate = 0;
      // For example, start_range 50 gives divideIterate 5 and rangeIterate 15. A start_range below
      // 10 gives 1, so each average covers a single point.
      Int32 divideIterate = Math.Max(1, start_range / 10);
      Int32 rangeIterate = divideIterate + 10;
      int tmp_iter = 0;
      // The first stage goes segment by segment. It measures how far values stay within epsilon of
      // the segment start, then replaces the segment with a line between the averages of its two
      // ends.
      while (tmp_iter < output.Count)
      {
        countIterate = epsilon0;
        for (int i = 0; i < epsilon0; i++)
        {
          if (i + tmp_iter > output.Count - 2)
          {
            countIterate = i;
            break;
          }
          // The first value farther than epsilon from the segment start ends the run, and
          // countIterate is the index before it.
          if (Math.Abs((output[tmp_iter] - output[tmp_iter + i])) > epsilon)
          {
            countIterate = i - 1;
            break;
          }
        }

        // Runs shorter than two averaging widths step by rangeIterate instead; with start_range
        // 50, a run of 30 gives a 30-point segment and a run of 8 gives a 15-point segment.
        if (countIterate < divideIterate * 2)
          skipIterate = rangeIterate;
        else
          skipIterate = countIterate;

        // A segment that reaches or passes the end stops the stage and leaves the remaining tail
        // unchanged.
        if ((skipIterate + tmp_iter) >= output.Count)
        {
          break;
        }
        if ((divideIterate + tmp_iter) >= output.Count)
          divideIterate = output.Count - tmp_iter - 1;
        double avg1 = 0;
        double avg2 = 0;
        for (int i = 0; i < divideIterate; i++)
          avg1 += output[tmp_iter + i];
        avg1 = avg1 / divideIterate;
        // avg2 averages the divideIterate items ending at offset skipIterate, so with skip 30 and
        // width 5 it covers offsets 26 to 30.
        for (int j = 0; j < divideIterate; j++)
          avg2 += output[tmp_iter + skipIterate - j];
        avg2 = avg2 / divideIterate;

        // Offsets 0 to skipIterate - 1 are set on the line starting at avg1; the item at offset
        // skipIterate is not written and starts the next segment.
        double angl = Convert.ToDouble((avg2 - avg1) / (skipIterate));
        for (int i = 0; i < skipIterate; i++)
          output[tmp_iter + i] = avg1 + angl * i;

        tmp_iter += skipIterate;
      }

      if (UseAllAlgorithm)
      {
        ///////////////////////////Второй этап алгоритма///////////////////////////////

        epsilon1 = start_range;
        // A start_range of 0 skips the second stage. Otherwise each window of start_range + 1
        // items is checked against the averages at its two ends, using the divideIterate left by
        // the first stage.
        if (epsilon1 != 0)
        {
          for (int i = 0; i < output.Count - (epsilon1 + 1); i++)
          {
            double avg1 = 0;
            double avg2 = 0;
            double minAvg = 0;
            double maxAvg = 0;
            for (int j = 0; j < divideIterate; j++)
              avg1 += output[i + j];
            avg1 = avg1 / divideIterate;
            for (int j = 0; j < divideIterate; j++)
              avg2 += output[i + epsilon1 - j];
            avg2 = avg2 / divideIterate;

            if (avg1 > avg2)
            {
              maxAvg = avg1;
              minAvg = avg2;
            }
            else
            {
              maxAvg = avg2;
              minAvg = avg1;
            }

            double angl = Convert.ToDouble((avg2 - avg1) / (epsilon1));
            for (int j = 0; j < epsilon1; j++)
            {
              // Only items outside the band between the two end averages are moved onto the line;
              // since windows overlap, later windows see values already moved.
              if ((output[i + j] < minAvg) || (output[i + j] > maxAvg))
                output[i + j] = avg1 + angl * j;
            }
          }
        }
      }
    }
  }
}
