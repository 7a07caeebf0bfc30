/*
 * Reads map shape data in the background from either a Uri or a Stream, with an optional text
 * Encoding, all held as dependency properties. ReadAsync copies the current values into a fresh
 * parameters object, adds the base settings and cache level, and hands it to ReadAsyncBegin. That
 * method creates and registers a stream reader, then starts it and returns its reader id. A result
 * of -1 means the read did not start.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls.Map{public class AsyncShapeFileReader:AsyncFileReaderBase{public static readonly DependencyProperty DataSourceProperty=DependencyProperty.Register("DataSource",typeof(Uri),typeof(AsyncShapeFileReader),new PropertyMetadata(null,new PropertyChangedCallback(AsyncReaderBase.ReaderPropertyChanged)));public static readonly DependencyProperty StreamDataSourceProperty=DependencyProperty.Register("StreamDataSource",typeof(Stream),typeof(AsyncShapeFileReader),new PropertyMetadata(null,new PropertyChangedCallback(AsyncReaderBase.ReaderPropertyChanged)));public static readonly DependencyProperty EncodingProperty=DependencyProperty.Register("Encoding",typeof(Encoding),typeof(AsyncShapeFileReader),new PropertyMetadata());
#region Public
/// <summary>
/// Changing DataSource or StreamDataSource triggers ReaderPropertyChanged, but Encoding has no
/// callback. ReadAsync returns -1 without building parameters when CanReadAsync refuses the user
/// state.
/// </summary>
public Uri DataSource{get{return(Uri)this.GetValue(DataSourceProperty);}set{this.SetValue(DataSourceProperty,value);}}public Stream StreamDataSource{get{return(Stream)this.GetValue(StreamDataSourceProperty);}set{this.SetValue(StreamDataSourceProperty,value);}}public Encoding Encoding{get{return(Encoding)this.GetValue(EncodingProperty);}set{this.SetValue(EncodingProperty,value);}}public override int ReadAsync(){return this.ReadAsync(null);}public override int ReadAsync(object userState){if(this.CanReadAsync(userState)){BackgroundShapeFileReaderParameters parameters=new BackgroundShapeFileReaderParameters{DataSource=this.DataSource,StreamDataSource=this.StreamDataSource,Encoding=this.Encoding,UserState=userState};this.SetBaseParameters(parameters);parameters.RequestCacheLevel=this.RequestCacheLevel;return this.ReadAsyncBegin(parameters);}return-1;}
#endregion
#region Internal
/// <summary>
/// SetSourceInternal is true only while DataSource is assigned here, so code reading the flag can
/// tell this assignment apart from a caller's.
/// </summary>
internal override void SetFileProperties(AsyncReaderSource fileSource){base.SetFileProperties(fileSource);this.SetSourceInternal=true;this.DataSource=fileSource.DataSource;this.SetSourceInternal=false;}
#endregion
#region Private
/// <summary>
/// The check uses the base Source and StreamSource values, not the copied DataSource fields, and
/// returns -1 before any reader is registered. The reader is registered before ReadAsync starts it.
/// </summary>
private int ReadAsyncBegin(BackgroundShapeFileReaderParameters parameters){Uri uri=parameters.Source;bool isDataSource=uri!=null;if(!isDataSource&&parameters.StreamSource==null){return-1;}this.AddReader(parameters);parameters.BackgroundReader.ReadAsync(parameters);return parameters.ReaderId;}private void AddReader(BackgroundReaderBaseParameters parameters){BackgroundMapShapeDataReader reader=new BackgroundShapeFileStreamReader();parameters.BackgroundReader=reader;this.RegisterBackgroundReader(parameters);}
#endregion
}}
