/*
 * Holds mutable parse state: current screen, container, record, matrix, canvas, an element stack
 * and a position delta.
 */
namespace ELVAZO.NetworkClient.DUCPAdapter
{
    using System.Collections.Generic;

    using ELVAZO.NetworkClient.Model;

    internal class ProtocolParserData
    {
        public ScreenStructure CurrentScreen { get; set; }

        public ScreenContainer CurrentContainer { get; set; }

        public ScreenRecord CurrentRecord { get; set; }

        public ScreenMatrix CurrentMatrix { get; set; }

        public ScreenCanvas CurrentCanvas { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a stack.
        /// </summary>
        public Stack<ScreenElement> ElementStack { get; set; }

        public int PositionDelta { get; set; }
    }
}
