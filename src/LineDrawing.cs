public static class LineDrawing
{
	/// <summary>
	/// Wu anti-aliased line. NumLevels must equal 1 &lt;&lt; IntensityBits, so NumLevels - 1 is an
	/// all-ones mask and XOR gives the complementary weight; e.g. IntensityBits 3 and NumLevels 8
	/// pair weight 2 with 5. Pixels get BaseColor plus 0 to NumLevels - 1.
	/// </summary>
	public static void DrawWuLine(ITexDrawer tex, int X0, int Y0, int X1, int Y1, short BaseColor, short NumLevels,
        ushort IntensityBits)
    {
        // These must stay 16-bit: ErrorAcc is a 16-bit fraction whose wrap past 65535 marks each
        // step across a pixel boundary.
        ushort IntensityShift, ErrorAdj, ErrorAcc;
        ushort ErrorAccTemp, Weighting, WeightingComplementMask;
        int DeltaX, DeltaY, Temp, XDir;
 
        /* Make sure the line runs top to bottom */
        if (Y0 > Y1)
        {
            // Swapping both endpoints lets every loop below only increment Y.
            Temp = Y0; Y0 = Y1; Y1 = Temp;
            Temp = X0; X0 = X1; X1 = Temp;
        }
        /* Draw the initial pixel, which is always exactly intersected by
	        the line and so needs no weighting */
        tex.DrawPixel(X0, Y0, BaseColor);
	     
        if ((DeltaX = X1 - X0) >= 0)
        {
            XDir = 1;
        }
        else
        {
            XDir = -1;
            DeltaX = -DeltaX; /* make DeltaX positive */
        }
        /* Special-case horizontal, vertical, and diagonal lines, which
	        require no weighting because they go right through the center of
	        every pixel */
        if ((DeltaY = Y1 - Y0) == 0)
        {
            /* Horizontal line */
            while (DeltaX-- != 0)
            {
                X0 += XDir;
                tex.DrawPixel(X0, Y0, BaseColor);
            }
            // Equal endpoints also end here, having drawn just the first pixel.
            return;
	    }
	    // DeltaY is nonzero from here on, so the do-while loops run at least once.
	    if (DeltaX == 0)
	    {
	    /* Vertical line */
            do
            {
                Y0++;
                tex.DrawPixel(X0, Y0, BaseColor);
            } while (--DeltaY != 0);
            return;
        }
        if (DeltaX == DeltaY)
        {
        /* Diagonal line */
            do
            {
                X0 += XDir;
                Y0++;
                tex.DrawPixel(X0, Y0, BaseColor);
            } while (--DeltaY != 0);
            return;
        }
        /* Line is not horizontal, diagonal, or vertical */
        ErrorAcc = 0;  /* initialize the line error accumulator to 0 */
        /* # of bits by which to shift ErrorAcc to get intensity level */
        IntensityShift = (ushort)(16 - IntensityBits);
        /* Mask used to flip all bits in an intensity weighting, producing the
       result (1 - intensity weighting) */
        WeightingComplementMask = (ushort)(NumLevels - 1);
        /* Is this an X-major or Y-major line? */
        if (DeltaY > DeltaX)
        {
            /* Y-major line; calculate 16-bit fixed-point fractional part of a
	           pixel that X advances each time Y advances 1 pixel, truncating the
	           result so that we won't overrun the endpoint along the X axis */
            ErrorAdj = (ushort)(((ulong)DeltaX << 16) / (ulong)DeltaY);
     
            /* Draw all pixels other than the first and last */
            while (--DeltaY != 0)
            {
                ErrorAccTemp = ErrorAcc;   /* remember current accumulated error */
                ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
                // A wrap shows as the sum not exceeding the old value; e.g. DeltaX 1 and DeltaY 4
                // give ErrorAdj 16384, which wraps on the fourth step.
                if (ErrorAcc <= ErrorAccTemp)
                {
                    /* The error accumulator turned over, so advance the X coord */
                    X0 += XDir;
                }
                Y0++; /* Y-major, so always advance Y */
                /* The IntensityBits most significant bits of ErrorAcc give us the
                   intensity weighting for this pixel, and the complement of the
                   weighting for the paired pixel */
                Weighting = (ushort)(ErrorAcc >> IntensityShift);
                // Weight 0 means the line passes through this pixel, so BaseColor is the fullest
                // shade and higher values are fainter.
                tex.DrawPixel(X0, Y0, BaseColor + Weighting);
                tex.DrawPixel(X0 + XDir, Y0, BaseColor + (Weighting ^ WeightingComplementMask));
            }
            /* Draw the final pixel, which is always exactly intersected by the line
               and so needs no weighting */
            tex.DrawPixel(X1, Y1, BaseColor);
            return;
        }
        /* It's an X-major line; calculate 16-bit fixed-point fractional part of a
           pixel that Y advances each time X advances 1 pixel, truncating the
           result to avoid overrunning the endpoint along the X axis */
        ErrorAdj = (ushort)(((ulong)DeltaY << 16) / (ulong)DeltaX);
        /* Draw all pixels other than the first and last */
        while (--DeltaX != 0)
        {
            ErrorAccTemp = ErrorAcc;   /* remember current accumulated error */
            ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
            if (ErrorAcc <= ErrorAccTemp)
            {
                /* The error accumulator turned over, so advance the Y coord */
                Y0++;
            }
            X0 += XDir;  /* X-major, so always advance X */
            /* The IntensityBits most significant bits of ErrorAcc give us the
               intensity weighting for this pixel, and the complement of the
               weighting for the paired pixel */
            Weighting = (ushort)(ErrorAcc >> IntensityShift);
            tex.DrawPixel(X0, Y0, BaseColor + Weighting);
            // X-major pairs go below, since Y only ever increases.
            tex.DrawPixel(X0, Y0 + 1, BaseColor + (Weighting ^ WeightingComplementMask));
        }
        /* Draw the final pixel, which is always exactly intersected by the line
           and so needs no weighting */
        tex.DrawPixel(X1, Y1, BaseColor);
    }
    
    public interface ITexDrawer
	{
		void DrawPixel(int X0, int Y0, int intensity);
	}
}
