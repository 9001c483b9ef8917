/*
 * Extends the MAUI builder so the BottomCurveShape and CoupleBalanceChart controls are drawn by
 * SkiaSharp's canvas view handler.
 */
using Microsoft.Maui.Hosting;
using SkiaSharp.Views.Maui.Handlers;
using velvivan.Controls.Charts;
using velvivan.Controls.Decorators;


namespace velvivan
{
    public static class ShapesRegistration
    {
        public static MauiAppBuilder UseCustomShapes(this MauiAppBuilder builder)
        {
            builder.ConfigureMauiHandlers(h =>
            {
                h.AddHandler<BottomCurveShape, SKCanvasViewHandler>();
                h.AddHandler<CoupleBalanceChart, SKCanvasViewHandler>();
            });

            // Returning the builder lets this call sit in a fluent startup chain.
            return builder;
        }
    }
}
