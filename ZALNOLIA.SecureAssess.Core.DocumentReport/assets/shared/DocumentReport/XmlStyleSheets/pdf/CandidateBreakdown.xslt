<?xml version="1.0" encoding="utf-8"?>
<!-- One page per candidate of the report data (reportdata/candidate), listing each of its fields. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.tallcomponents.com/schemas/tallpdf/v3">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/">
    <document>
      <xsl:for-each select="//candidate">
        <section>
          <paragraph spacingafter="12"><surpass_fragment style="heading" aliased="true">Candidate Breakdown</surpass_fragment></paragraph>
          <xsl:for-each select="*">
            <paragraph>
              <surpass_fragment style="label" aliased="true"><xsl:value-of select="local-name()"/></surpass_fragment>
              <surpass_fragment>: <xsl:value-of select="."/></surpass_fragment>
            </paragraph>
          </xsl:for-each>
        </section>
      </xsl:for-each>
    </document>
  </xsl:template>
</xsl:stylesheet>
