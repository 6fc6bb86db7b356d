using System;


namespace SecureClientCore
{
   /// <summary>
   /// A class that represents a CoreDecryptException.
   /// </summary>
   public class CCoreDecryptException : Exception
   {
      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="CCoreDecryptException" /> class.
      /// </summary>
      public CCoreDecryptException()
         : base()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="CCoreDecryptException" /> class.
      /// </summary>
      /// <param name="message">The message.</param>
      public CCoreDecryptException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="CCoreDecryptException" /> class.
      /// </summary>
      /// <param name="message">The message.</param>
      /// <param name="inner">The inner.</param>
      public CCoreDecryptException(string message, Exception inner)
         : base(message, inner)
      {
      }
      #endregion Constructors
   }
}
