/*
 * Wraps a controller device stream for one-shot request and reply exchanges. A caller builds a
 * path string with CreateStringPath and packs it, with a service code and an optional payload,
 * through PackENIPHeader. It then passes the bytes to SendAndReceive, which opens a fresh
 * DeviceDriverStream, writes the request, reads the reply into the caller's buffer and closes the
 * stream again, so no connection is held between calls. The private Open, Close, Read and Write
 * share the _stream and _opened fields and report failure by tracing and returning false;
 * SendAndReceive turns that into a GeneralException. Dispose releases any stream still held.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Resources;
using Etn = DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// used to open and close a device, and read and write to it..
    /// </summary>
    class DeviceAccess :IDisposable
    {
        /// <summary>
        /// Held only between Open and Close; null whenever the device is closed or the object is
        /// disposed.
        /// </summary>
        private DeviceDriverStream _stream;
        private string _deviceName;
        /// <summary>
        /// True only after a successful Open; Read and Write check it before touching _stream.
        /// </summary>
        private bool _opened;
        //added for IDisposable
        private bool _disposed;

        #region deviceControl
        /// <summary>
        /// the name of the device
        /// </summary>
        public string DeviceName     
        {
            get {return _deviceName;}
            set
            {
                // Assigning the same name does nothing, so an open stream is not closed and
                // reopened for no change.
                if (_deviceName != value) 
                {
                    // Captured before Close clears _opened, so the reopen under the new name
                    // happens only if the device was open before.
                    bool wasOpen = _opened;
                    if (_opened) this.Close();
                    _deviceName = value; 
                    if (wasOpen) this.Open();
                }
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DeviceAccess()
        {
            _stream = null;
            _deviceName = string.Empty;
            _opened = false;
        }
        #endregion

        //Destructor and Dispose method added for IDisposable
        ~DeviceAccess() 
        {
            // The finalizer path passes false so the stream object, which may already have been
            // finalized, is not touched.
            Dispose(false);
        }

        #region open and close
        /// <summary>
        /// function to open an existing device for communication
        /// </summary>
        /// <returns>true if opened</returns>
        private bool Open() 
		{
			// Calling Open while already open returns true and keeps the current stream.
			if(!_opened)
			{
                try
                {
                    //if open stream has been opened close it before opening again
                    if (_stream != null)
                        _stream.Close();
                    // Opened with read-write access because SendAndReceive writes the request and
                    // reads the reply on the same stream.
                    _stream = new DeviceDriverStream(_deviceName, DRAVEVIO.Robotics.Controllers.DeviceAccess.ReadWrite);
                    _opened = true;
                }
                catch(Exception ex)
                {
                    // A failed open is traced and reported by returning false rather than by
                    // throwing.
                    Etn.TraceHandledSystemExceptions(this, "Open", ex, "Device: " + _deviceName);
                    _opened = false;
                }
			}

			return _opened;
		}


		/// <summary>
		/// Function to close the device
		/// </summary>
		/// <returns>True if closed</returns>
		private bool Close()
		{
			bool closed = true;
			if(_opened)
			{
                try
                {
                    _stream.Close();
                    _stream = null;
                }
                catch (Exception ex)
                {
                    Etn.TraceHandledSystemExceptions(this, "Close", ex);
                    closed = false;
                }

			}
            // Whatever happened above, the device ends up marked closed, so the next Open starts
            // again (closing a stream that failed to close); a failed close returns false.
            _opened = false;
			return closed;
		}
        
		#endregion
        
		#region read and write
        /// <summary>
        /// function to read from the device
        /// </summary>
        /// <returns> true if read succeeded</returns>
		private bool Read(int bytesToRead, byte[] readData, out int bytesRead)
		{
			bool result = true;
			bytesRead = 0;

			if (!_opened) result = false;
			
            try
            {
                // Reads into readData from offset 0, up to bytesToRead bytes; bytesRead keeps the
                // count the stream reports and stays 0 if the call throws.
                bytesRead = _stream.Read(readData, 0, bytesToRead);
            }
            catch (Exception ex)
            {
                Etn.TraceHandledSystemExceptions(this, "Read", ex);
                result = false;
            }
			return result;
		}

        /// <summary>
        /// Writes information to the device. Returns true if no exception is thrown
        /// </summary>
        /// <param name="data">Data to write</param>
        /// <returns>returns true if no exception is thrown</returns>
        private bool Write(byte[] data)
        {
            // Nothing is written unless Open succeeded.
            if (!_opened)
                return false;
            try
            {
                // The whole array is sent in one call; a null array fails inside the try and is
                // reported as false.
                _stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Etn.TraceHandledSystemExceptions(this, "Write", ex);
                return false;
            }
            return true;

        }
        #endregion
        #region enum
        /// <summary>
        /// ServiceCode enumeration, as can be found  in vol 2 page 3-29
        /// </summary>
        public enum ServiceCode: byte
        {
            GetAttributeAll = 0x01,
            /// <summary>
            /// Takes the value after 0x01, so 0x02.
            /// </summary>
            SetAttributeAll,
            Delete = 0x09,
            GetAttributeSingle = 0x0E,
            SetAttributeSingle = 0x10,
            /// <summary>
            /// Save, which follows, takes the next value, 0x16.
            /// </summary>
            Restore = 0x15,
            Save
        }
        public enum ENIP_Objects : byte
        {
            Ethernet_Link_Object = 0xF6
        }
        public enum ENIP_Link_Object_Attr : byte
        {
            MAC_Layer_Addr = 0x03
        }
        #endregion
        #region Manipulate bytearray
        /// <summary>
        /// Pack data in a correct byte array, to call ENIP function
        /// </summary>
        /// <param name="serviceCode">CIP servicecode</param>
        /// <param name="path">EPath</param>
        /// <param name="data">data that should accompaniey request</param>
        /// <param name="rawData">return value: ready to be sent</param>
        public void PackENIPHeader(byte serviceCode, string path, byte[] data, out byte[] rawData)
        {
            //the EPath is given as a string, the first byte contains the amount of Ascii characters
            byte requestPathSize = 1; //EPath is only 1 character

            // The payload length is 0 when data is null, so a request can carry the path alone.
            int nDataLength = 0;
            if (data != null)
                nDataLength = data.Length;

            // Trimmed before its length is taken, so surrounding spaces are neither counted nor
            // sent; a null path throws here.
            path = path.Trim();
            //create byte array
            byte pathLength = (byte)path.Length;
            // The layout is one path-size marker byte, one service code byte, one path length
            // byte, the path characters, then the payload. For example, the path "6,20 f6 24 01 30
            // 03" is 19 characters, so with no data the array is 22 bytes and the path fills
            // indices 3 to 21. The length is stored in a single byte, so a path must stay at or
            // under 255 characters.
            int nLength = 1 + 1 + 1 + pathLength + nDataLength;
            rawData = new byte[nLength];

            //correct EPath size
            rawData[0] = requestPathSize;
            //ServiceRequest
            rawData[1] = serviceCode;
            //length of the following bytes
            rawData[2] = pathLength;

            //copy the string ascii bytes at the right place into array
            for (int i = 0; i < pathLength; i++)
            {
                // Each character is cast straight to a byte, so only its low 8 bits are sent; the
                // path is expected to be ASCII.
                rawData[(i + 3)] = (byte)path[i];
            }

            //tag the data after the recuired bytes
            if (nDataLength > 0)
            {
                //package the data behind the required bytes
                Array.Copy(data, 0, rawData, pathLength + 3, nDataLength);
            }

        }

        /// <summary>
        /// translate the byte info, to a correct string path (for example 001,30 30 30)
        /// </summary>
        /// <returns>the packed string path</returns>
        public string CreateStringPath(byte classID, byte instanceID, byte attributeID)
        {
            // An empty string marks a segment to leave out of the path.
            string sClassId = string.Empty;
            string sInstanceId = string.Empty;
            string sAttributeId = string.Empty;

            // A zero ID counts as absent and its segment is dropped. "x2" gives two lowercase hex
            // digits, so 0xF6 becomes "f6" and 1 becomes "01".
            if (classID != 0)
                sClassId = classID.ToString("x2");
            if (instanceID != 0)
                sInstanceId = instanceID.ToString("x2");
            if (attributeID != 0)
                sAttributeId = attributeID.ToString("x2");

            // Example: classID 0xF6, instanceID 1 and attributeID 3 give "f6", "01" and "03", and
            // the returned path is "6,20 f6 24 01 30 03".
            return CreateStringPath(sClassId, sInstanceId, sAttributeId);
        }
        /// <summary>
        ///  translate the byte info, to a correct string path (for example 001,30 30 30)
        /// </summary>
        /// <returns>the packed string path</returns>
        public string CreateStringPath(string hexClassID, string hexInstanceID, string hexAttributeID)
        {
            // Starts with the comma that separates the byte count from the segments; the count is
            // inserted in front of it at the end.
            StringBuilder ePath = new StringBuilder(",");

            // Each segment present adds two bytes, a type code and its value.
            int nNumberOfBytes = 0;

            if (hexClassID != string.Empty)
            {
                // Segments are written as hex text in a fixed order: 20 before the class, 24
                // before the instance and 30 before the attribute.
                ePath.Append("20 ");
                ePath.Append(hexClassID);
                ePath.Append(' ');
                nNumberOfBytes += 2;
            }
            if (hexInstanceID != string.Empty)
            {
                ePath.Append("24 ");
                ePath.Append(hexInstanceID);
                ePath.Append(' ');
                nNumberOfBytes += 2;
            }
            if (hexAttributeID != string.Empty)
            {
                ePath.Append("30 ");
                ePath.Append(hexAttributeID);
                ePath.Append(' ');
                nNumberOfBytes += 2;
            }

            //remove last space
            if ((ePath.Length > 0) && (ePath[ePath.Length - 1] == ' '))
            {
                // Drops the space after the last segment. With no segments the builder holds only
                // ",", nothing is removed, and the result is "0,".
                ePath.Remove(ePath.Length - 1, 1);
            }
            //add number of bytes to front.
            ePath.Insert(0, nNumberOfBytes.ToString());

            //return 
            return ePath.ToString();
        }

        #endregion
        #region Send
        /// <summary>
        /// Send and receive ascii array
        /// </summary>
        /// <param name="send">ascii bytearray to be sent over DeviceNet</param>
        /// <param name="receive">ascii bytearray, received response</param>
        /// <param name="buffersize">CIP buffersize</param>
        /// <param name="bytesRead">number of bytes that were read in receive</param>
        /// <returns>true if succesfull</returns>
        public bool SendAndReceive(byte[] send, byte[] receive, int buffersize, out int bytesRead)
        {
            // Cleared first so the out parameter is 0 if any step fails.
            bytesRead = 0;
            try
            {

                // Each step that reports false becomes a GeneralException, so the catch below
                // closes the stream and passes the error on.
                if (!this.Open()) throw new GeneralException("Open failed", "TpsCtrlViewIOUnitID::SendAndReceive", "", (string)null);

                if (!this.Write(send)) throw new GeneralException("Write failed", "TpsCtrlViewIOUnitID::SendAndReceive", "", (string)null);

                // receive is filled from offset 0 with up to buffersize bytes, so it must be at
                // least that long.
                if (!this.Read(buffersize, receive, out bytesRead)) throw new GeneralException("Read failed", "TpsCtrlViewIOUnitID::SendAndReceive", "", (string)null);
            }
            catch (Exception ex)
            {
                // Closes before rethrowing so a failed exchange does not leave the stream open for
                // the next call.
                this.Close();
                throw ex;
            }
            // The stream is closed after every successful exchange; the next call opens it again.
            if (!this.Close()) throw new GeneralException("Close failed", "TpsCtrlViewIOUnitID::SendAndReceive", "", (string)null);

            return true;
        }
        #endregion
        #region IDisposable
        /// <summary>
        ///  method to dispose the object.
        /// </summary>
        private void Dispose(bool disposing) 
        {
            if (!_disposed)
            {
                // Set first so later calls, including the finalizer after a missed Dispose, do
                // nothing.
                _disposed = true;

                if (disposing)
                {
                    if (_stream != null)
                        _stream.Close();
                    _stream = null;
                }

                _opened = false;
            }
        }

        public void Dispose() 
        {
            Dispose(true);
            // The stream has already been released, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
