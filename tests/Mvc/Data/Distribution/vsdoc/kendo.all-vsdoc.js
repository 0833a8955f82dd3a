/* Stand-in IntelliSense script */
