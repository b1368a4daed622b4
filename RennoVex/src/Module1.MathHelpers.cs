/*
 * Numeric helpers with no shared state. The threshold routine first rejects flagged threshold
 * values that decrease. It can then respace the other entries linearly between flagged anchors,
 * and it can expand the thresholds into an evenly subdivided scale. The 3D and 2D intersection
 * routines find where a segment passes through a plate of given thickness around a plane. They
 * clip that span to the segment and report 1 or 0, writing results through pointers. Small
 * tolerance, power, absolute-value and bit-count helpers complete the set.
 */
using System;

internal partial class Module1
{
    internal static double pow(double _Left, int _Right)
    {
        // Exponent 2 is computed as a plain product; every other exponent goes through Math.Pow.
        if (_Right == 2)
        {
            return _Left * _Left;
        }
        return Math.Pow(_Left, _Right);
    }

    /// <summary>
    /// Indices 1..count are read through element_at and 0..count-1 through item_at. Returns 0 as
    /// soon as a flagged value is lower than the previous flagged one, leaving every array
    /// untouched; otherwise it returns 1.
    /// </summary>
    internal static unsafe int check_val_thresholds(DoubleArray* val_thresholds, FlagArray* bValThresholdsCheck, int _number_of_iso_sub_intervals, DoubleArray* vals_scale, int redistribute_free_threshold_vals)
    {
        int count = count_of(val_thresholds);

        int last_checked = 0;
        // Entry 1 is never checked here. Only flagged entries from index 2 are compared with each
        // other, and values equal within is_equal's tolerances pass even if slightly lower.
        for (int f = 2; f <= count; f++)
        {
            if (*flag_at(bValThresholdsCheck, f) == 0)
            {
                continue;
            }
            if (last_checked != 0)
            {
                double previous = *element_at(val_thresholds, last_checked);
                if (!is_equal(*element_at(val_thresholds, f), previous, 2.2250738585072014e-303, 2.220446049250313e-13)
                    && *element_at(val_thresholds, f) < *element_at(val_thresholds, last_checked))
                {
                    return 0;
                }
            }
            last_checked = f;
        }

        if (redistribute_free_threshold_vals != 0)
        {
            // Entry 1 serves as the first anchor. Each flagged d becomes the next anchor after the
            // entries down to the previous anchor are respaced.
            int fixed_index = 1;
            if (2 <= count)
            {
                for (int d = 2; d <= count; d++)
                {
                    if (*flag_at(bValThresholdsCheck, d) == 0)
                    {
                        continue;
                    }
                    // The lower of the two anchors is used so the filled values never decrease; if
                    // v[d] is the lower one, the whole run becomes v[d].
                    double low;
                    if (*element_at(val_thresholds, fixed_index) < *element_at(val_thresholds, d))
                    {
                        low = *element_at(val_thresholds, fixed_index);
                    }
                    else
                    {
                        low = *element_at(val_thresholds, d);
                    }
                    double step = (*element_at(val_thresholds, d) - low) / (d - fixed_index);
                    // Fills backwards from d, and this also rewrites v[fixed_index] itself.
                    // Example: v1=0, v4=3 gives step 1, so v3=2, v2=1, v1=0.
                    for (int h = d - 1; h >= fixed_index; h--)
                    {
                        *element_at(val_thresholds, h) = *element_at(val_thresholds, h + 1) - step;
                    }
                    fixed_index = d;
                }
                fixed_index = Math.Max(fixed_index, 1);
            }

            // Entries after the last anchor climb evenly toward v[count] when it is higher, or
            // stay flat otherwise. Example: anchor 4 with v4=3 and count 6 with v6=7 gives step 2,
            // so v5=5, v6=7.
            double tail_step;
            if (fixed_index < count)
            {
                double top;
                if (*element_at(val_thresholds, count) > *element_at(val_thresholds, fixed_index))
                {
                    top = *element_at(val_thresholds, count);
                }
                else
                {
                    top = *element_at(val_thresholds, fixed_index);
                }
                tail_step = (top - *element_at(val_thresholds, fixed_index)) / (count - fixed_index);
            }
            else
            {
                tail_step = 0d;
            }
            for (int g = fixed_index + 1; g <= count; g++)
            {
                *element_at(val_thresholds, g) = *element_at(val_thresholds, g - 1) + tail_step;
            }
        }

        if (vals_scale != null)
        {
            // Each of the count-1 intervals gets _number_of_iso_sub_intervals points, and a final
            // slot holds the last threshold. Example: thresholds 0,1,3 with 2 sub-intervals give
            // 0, 0.5, 1, 2, 3.
            set_size(vals_scale, (count - 1) * _number_of_iso_sub_intervals + 1, -1);
            int n = 0;
            for (int i = 0; i < count - 1; i++)
            {
                double start = *item_at(val_thresholds, i);
                double step = *item_at(val_thresholds, i + 1) - start;
                // Guards the division. With zero sub-intervals the inner loop writes nothing, so
                // only the final value is stored.
                if (_number_of_iso_sub_intervals != 0)
                {
                    step = step / _number_of_iso_sub_intervals;
                }
                for (int m = 0; m < _number_of_iso_sub_intervals; m++)
                {
                    *item_at(vals_scale, n) = m * step + start;
                    n++;
                }
            }
            *item_at(vals_scale, n) = *element_at(val_thresholds, count);
        }
        return 1;
    }

    internal static unsafe int lineWithPlateIntersection3D(double xa, double ya, double za, double xb, double yb, double zb, double x0, double y0, double z0, double nx, double ny, double nz, double plateThickness, double* x1, double* y1, double* z1, double* x2, double* y2, double* z2, double* t1, double* t2)
    {
        // Gives t in the plane equation along a→b: t = n·(p0−a) / n·(b−a).
        double nom = (x0 - xa) * nx + (y0 - ya) * ny + (z0 - za) * nz;
        double denom = (xb - xa) * nx + (yb - ya) * ny + (zb - za) * nz;
        *t2 = 0d;
        *t1 = 0d;
        // The segment is parallel to the plane within a tiny threshold, so it returns 0 with every
        // output zeroed.
        if (Math.Abs(denom) <= 2.2250738585072014e-303)
        {
            *z2 = 0d;
            *y2 = 0d;
            *x2 = 0d;
            *z1 = 0d;
            *y1 = 0d;
            *x1 = 0d;
            return 0;
        }

        double t = nom / denom;
        double dx = xb - xa;
        double dy = yb - ya;
        double dz = zb - za;
        double length = Math.Sqrt(dy * dy + dx * dx + dz * dz);
        double half_range = 0d;
        // Dot product of the segment's unit direction with n.
        double cos_angle = dx / length * nx + dy / length * ny + dz / length * nz;
        if (Math.Abs(cos_angle) <= 2.2250738585072014e-303)
        {
            half_range = 1d;
        }
        else if (!(Math.Abs(length) <= 2.2250738585072014e-303))
        {
            // Half the parameter span that the segment spends crossing a plate of plateThickness,
            // measured along n. Example: a=(0,0,0), b=(10,0,0), plane at x=5, n=(1,0,0), thickness
            // 2 give t=0.5 and half_range 0.1, so t1=0.4, t2=0.6 and the points lie at x=4 and
            // x=6.
            half_range = Math.Abs(plateThickness / length / cos_angle) * 0.5;
        }

        *t1 = t - half_range;
        double t_end = half_range + t;
        *t2 = t_end;
        // The whole plate span lies before a or beyond b, so there is no overlap with the segment.
        if (*t1 < 0d && t_end < 0d || *t1 > 1d && t_end > 1d)
        {
            *z2 = 0d;
            *y2 = 0d;
            *x2 = 0d;
            *z1 = 0d;
            *y1 = 0d;
            *x1 = 0d;
            return 0;
        }

        // Clamping keeps both parameters on the segment, so a partial overlap yields endpoints at
        // a or b.
        if (*t1 < 0d)
        {
            *t1 = 0d;
        }
        else if (*t1 > 1d)
        {
            *t1 = 1d;
        }
        if (*t2 < 0d)
        {
            *t2 = 0d;
        }
        else if (*t2 > 1d)
        {
            *t2 = 1d;
        }

        *x1 = (xb - xa) * *t1 + xa;
        *y1 = (yb - ya) * *t1 + ya;
        *z1 = (zb - za) * *t1 + za;
        *x2 = (xb - xa) * *t2 + xa;
        *y2 = (yb - ya) * *t2 + ya;
        *z2 = (zb - za) * *t2 + za;
        return 1;
    }

    /// <summary>
    /// Planar counterpart of the 3D routine, with a line in place of the plane; it applies the same
    /// parallel test, the same half-span formula, the same clipping and the same 0/1 results.
    /// </summary>
    internal static unsafe int lineWithPlateIntersection2D(double xa, double ya, double xb, double yb, double x0, double y0, double nx, double ny, double plateThickness, double* x1, double* y1, double* x2, double* y2, double* t1, double* t2)
    {
        double nom = (x0 - xa) * nx + (y0 - ya) * ny;
        double denom = (xb - xa) * nx + (yb - ya) * ny;
        *t2 = 0d;
        *t1 = 0d;
        if (Math.Abs(denom) <= 2.2250738585072014e-303)
        {
            *y2 = 0d;
            *y1 = 0d;
            *x2 = 0d;
            *x1 = 0d;
            return 0;
        }

        double t = nom / denom;
        double dx = xb - xa;
        double dy = yb - ya;
        double length = Math.Sqrt(dy * dy + dx * dx);
        double half_range = 0d;
        double cos_angle = dx / length * nx + dy / length * ny;
        if (Math.Abs(cos_angle) <= 2.2250738585072014e-303)
        {
            half_range = 1d;
        }
        else if (!(Math.Abs(length) <= 2.2250738585072014e-303))
        {
            half_range = Math.Abs(plateThickness / length / cos_angle) * 0.5;
        }

        *t1 = t - half_range;
        double t_end = half_range + t;
        *t2 = t_end;
        if (*t1 < 0d && t_end < 0d || *t1 > 1d && t_end > 1d)
        {
            *y2 = 0d;
            *x2 = 0d;
            *y1 = 0d;
            *x1 = 0d;
            return 0;
        }

        if (*t1 < 0d)
        {
            *t1 = 0d;
        }
        else if (*t1 > 1d)
        {
            *t1 = 1d;
        }
        if (*t2 < 0d)
        {
            *t2 = 0d;
        }
        else if (*t2 > 1d)
        {
            *t2 = 1d;
        }

        *x1 = (xb - xa) * *t1 + xa;
        *y1 = (yb - ya) * *t1 + ya;
        *x2 = (xb - xa) * *t2 + xa;
        *y2 = (yb - ya) * *t2 + ya;
        return 1;
    }

    internal static int is_zero_denom(double nom, double denom, double abs_max_error, double rel_max_error)
    {
        double abs_denom = Math.Abs(denom);
        // Returns 1 when |denom| is within the absolute tolerance or within rel_max_error times
        // |nom|. Example: nom=1e6, denom=1e-8 and rel=1e-13 give a limit of 1e-7, so the result is
        // 1.
        if (!(abs_denom <= abs_max_error) && !(abs_denom <= Math.Abs(nom) * rel_max_error))
        {
            return 0;
        }
        return 1;
    }

    internal static int is_inside_range(double val, double min_val, double max_val, double abs_max_error)
    {
        // Both bounds are inclusive and widened by abs_max_error. Example: val −0.001 with min 0
        // and error 0.01 counts as inside.
        if (val + abs_max_error >= min_val && val - abs_max_error <= max_val)
        {
            return 1;
        }
        return 0;
    }

    internal static unsafe int modify_global_point(CCFEModel* model_ptr, CCPostProcess* post_process_ptr, double* x_g, double* y_g, double* z_g, int modify_op_flags)
    {
        return modify_global_point_impl(model_ptr, post_process_ptr, x_g, y_g, z_g, modify_op_flags);
    }

    internal static double abs(double _Xx)
    {
        return Math.Abs(_Xx);
    }

    internal static uint count_set_bits(uint value)
    {
        uint count = 0u;
        // Shifts right until no bits remain, counting each low set bit. 0b1011 gives 3, and 0
        // gives 0 without looping.
        while (value > 0u)
        {
            if ((value & 1u) != 0u)
            {
                count = count + 1u;
            }
            value = value >> 1;
        }
        return count;
    }
}
